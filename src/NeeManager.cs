/*
 * Abstract base for plain-class managers; Dispose asks DelegateMgr, if registered, to UnSubAll
 * this instance.
 */
using System;
using UnityEngine;

namespace ETModel
{
    public abstract class NeeManager : ISingleton, IDisposable, IDelegate
    {
        public virtual void Dispose()
        {
            Game.GetMgr<DelegateMgr>()?.UnSubAll(this);
        }

    }

}
