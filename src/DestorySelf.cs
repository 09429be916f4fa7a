using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 不实用了，用动画控制。
    /// can use IDestorySelfGo manage
    /// </summary>
    [DisallowMultipleComponent]
    public class DestorySelf : MonoBehaviour
    {
        public float delayed = 0;

        public float timer = 0;
       
        // Use this for initialization
        void Awake()
        {
            // A delay of zero or less destroys the object at once. Otherwise Update adds scaled
            // frame time and destroys the object once timer passes delayed.
            if (delayed <= 0)
            {
                Destroy(this.gameObject);
            }
        }


        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime;

            if (timer > delayed)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
