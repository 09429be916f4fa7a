using UnityEngine;

namespace ETModel.Encore
{
    /// <summary>
    /// Pooled cube of the prefab Resources/EndPointPoolCube: bonus cubes at the finish and the
    /// pieces of a burst ball.
    /// </summary>
    public class Misc_PoolCube : NeeMono
    {
        public Rigidbody rb;
        public MeshRenderer render;
        Vector3 baseScale;

        private void Awake()
        {
            rb = rb ?? GetComponent<Rigidbody>();
            render = render ?? GetComponent<MeshRenderer>();
            baseScale = transform.localScale;
        }

        public void SetMat(Material sharedMat)
        {
            render.sharedMaterial = sharedMat;
        }

        /// <summary>
        /// Clears the motion and scale left from the last use before the cube is reused.
        /// </summary>
        public void OnBefore()
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            transform.localScale = baseScale;
        }
    }
}
