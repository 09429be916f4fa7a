/*
 * Puts this transform back at its parent's origin with no rotation whenever Reset is called.
 */
namespace ETModel.Encore
{
    using UnityEngine;
    public class EncpreHelper_DisablePlayerRootMotion: NeeMono
    {

        public void Reset()
        {
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity; 
        }
        
    }
}
