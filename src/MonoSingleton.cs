using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// A scene component with one live instance. The instance is found on first use rather than in
    /// Awake, so subclasses may declare their own Awake.
    /// </summary>
    public class MonoSingleton<T> : NeeMono where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (!instance)
                    instance = (T)FindObjectOfType(typeof(T));
                return instance;
            }
        }

        protected override void OnDestroy()
        {
            if ((object)instance == this)
                instance = null;
            base.OnDestroy();
        }
    }
}
