/*
 * MonoBehaviour base whose OnDestroy calls UnSubAll on DelegateMgr for itself, but only in play
 * mode.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ETModel
{
    public class NeeMono : MonoBehaviour, IDelegate
    {
        protected virtual void OnDestroy()
        {
            if (Application.isPlaying)
                Game.GetMgr<DelegateMgr>()?.UnSubAll(this);

        }
    }
}
