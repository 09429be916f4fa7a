/*
 * A MyObjectPool of Misc_PoolCube whose CreateInstance override clones the prefab given to the
 * constructor with Object.Instantiate.
 */
namespace ETModel.Encore
{
    public class CubePool : MyObjectPool<Misc_PoolCube>
    {
        public Misc_PoolCube prefab;

        public CubePool(Misc_PoolCube prefab)
        {
            this.prefab = prefab;
        }

        protected override Misc_PoolCube CreateInstance()
        {
            return UnityEngine.Object.Instantiate(prefab);
        }
    }
}
