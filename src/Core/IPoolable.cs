/*
 * Declares two parameterless hooks, New and Free, that every implementing type must provide.
 */
using UnityEngine;

namespace ETModel.Core
{
    public interface IPoolable
    {
        void New();
        void Free();
    }
}
