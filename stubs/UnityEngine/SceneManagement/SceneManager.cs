// Stand-in for UnityEngine.SceneManagement (engine replaced): one scene; loading a scene destroys every object not
// marked DontDestroyOnLoad and raises sceneLoaded so the host can build the new scene.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// LoadScene destroys the old objects and raises sceneLoaded at once, unlike Unity, which
    /// finishes the load in the next frame. A scene here is only a name.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        public string name => m_Name;
        public bool IsValid() => m_Name != null;
    }

    public static class SceneManager
    {
        static string s_Active = "Main";
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { m_Name = s_Active };

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.DestroyScene(false);
                s_Active = sceneName;
            }
            sceneLoaded?.Invoke(new Scene { m_Name = sceneName }, mode);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            op.completed += _ => LoadScene(sceneName, mode);
            Resources.CompleteNextFrame(op);
            return op;
        }
        internal static void ResetState() { s_Active = "Main"; }
    }
}
