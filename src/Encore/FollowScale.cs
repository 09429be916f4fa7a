/*
 * Each frame sets this transform's local scale to target's local scale multiplied per axis by
 * Modifier: target (2,2,2) and Modifier (1,0.5,1) give (2,1,2).
 */
namespace ETModel.Encore
{
    using UnityEngine;
    using UniRx.Async;
    using System.Collections.Concurrent;

    public class FollowScale : NeeMono
    {
        public Transform target;
        public Vector3 Modifier;


        public void Update()
        {
            var ls = target.localScale;
            transform.localScale = new Vector3(Modifier.x * ls.x, Modifier.y * ls.y, Modifier.z * ls.z);
        }
    }
}
