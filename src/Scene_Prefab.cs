/*
 * The first Start of any instance with autoTran set loads the BootStrap scene. Later instances
 * destroy themselves, because the static IsLoaded flag stays true for the rest of the run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ETModel
{
    public class Scene_Prefab : MonoBehaviour
    {
        public bool autoTran = true;

        public static bool IsLoaded = false;
        void Start()
        {
            if (!autoTran)
                return;

            if (IsLoaded)
            {
                Destroy(gameObject);
            }
            else
            {
                IsLoaded = true;
                SceneManager.LoadScene("BootStrap");
            }
        }
    }
}
