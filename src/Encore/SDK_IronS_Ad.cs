/*
 * Common shape for the IronSource ad kinds: a readiness flag plus Load, Show and Hide.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ETModel.Encore
{
    public abstract class SDK_IronS_Ad
    {
        public abstract bool isReady { get; }

        public abstract void Hide(bool toHide = false);
        public abstract void Show();
        public abstract void Load();

    }
}
