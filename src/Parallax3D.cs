/*
 * Builds a horizontally tiled parallax layer and scrolls it with a followed transform. Start
 * stacks groupCount copies of group below the layer and measures the layer's width from its child
 * colliders, then removes those colliders. It then clones the whole layer count times to the right
 * and parents the clones to it. LateUpdate offsets the layer by a fraction of the target's x and
 * moves startpos one tile when the target passes a tile edge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 预制所做的特殊处理
    /// </summary>
    public class Parallax3D : NeeMono
    {
        public int count;

        public Vector3 offset;

        public float lenth;

        public float startpos;

        public Transform followTran;
        public float parallaxEffect;

        public Transform group;

        public int groupCount;

        public int groupYOffset = 600;

        private List<GameObject> copies;

        // Start is called before the first frame update
        public void Start()
        {
            copies = new List<GameObject>();

            for (int i = 0; i < groupCount; i++)
            {
                var groupCopy = Instantiate(group, transform);
                // Copy i (from 0) moves down by groupYOffset times (i + 1); with the default 600,
                // copies sit 600 and 1200 below.
                groupCopy.transform.position = groupCopy.transform.position - new Vector3(0, groupYOffset, 0) * (i + 1);
            }
           
            startpos = transform.position.x;

            var cols = GetComponentsInChildren<Collider>();

            // Max and Min throw InvalidOperationException when no child has a Collider, so the
            // layer needs at least one.
            var max = cols.Max(x => x.bounds.max.x);
            var min = cols.Min(x => x.bounds.min.x);
            lenth = max - min;

            foreach (var item in cols)
            {
                Destroy(item);
            }

            // A negative count becomes 0, so no clones are made.
            count = Mathf.Clamp(count, 0, int.MaxValue);
            for (int i = 0; i < count; i++)
            {
                // Each clone is spaced (lenth + offset.x) times (i + 1) along x from the layer, at
                // the layer's y and z plus offset. For example, lenth 10 and offset.x 2 give x = 12, 24.
                var comp = Instantiate(this);
                var go = comp.gameObject;
                copies.Add(go);
                // Removing the cloned Parallax3D keeps each clone from running Start and tiling
                // itself again.
                DestroyImmediate(comp);
                //对齐
                go.transform.position = transform.position + new Vector3((lenth + offset.x) * (i + 1), offset.y, offset.z);
            }

            // Parenting happens only after all clones exist, so each Instantiate(this) copies the
            // layer without earlier clones as children.
            for (var i = 0; i < copies.Count; i++)
            {
                copies[i].transform.SetParent(transform);
            }

            copies.Clear();
            copies = null;
        }

        // Update is called once per frame
        private void LateUpdate()
        {
            if (!followTran)
                return;

            // With parallaxEffect 0.3 and target x 100: effectpos 30 puts the layer at startpos +
            // 30. focus 70 is compared with the tile edges, and passing startpos + lenth +
            // offset.x moves startpos one tile forward.
            var focus = followTran.transform.position.x * (1 - parallaxEffect);
            var effectpos = followTran.transform.position.x * parallaxEffect;

            transform.position = new Vector3(startpos + effectpos, transform.position.y, transform.position.z);

            if (focus > startpos + lenth + offset.x)
                startpos += lenth + offset.x;
            else if (focus < startpos - lenth - offset.x)
                startpos -= lenth + offset.x;
        }
    }
}
