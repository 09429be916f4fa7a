/*
 * Holds the parts of a level fragment. On Awake it gathers every BlockMain on descendant objects,
 * deactivates each one, and stores them in blockArr ordered left to right by world x.
 */
namespace ETModel.Encore
{
    using System;
    using UnityEngine;
    using UniRx.Async;
    using System.Collections.Concurrent;
    using System.Linq;
    using Unity.Linq;

    [ScrptsOrder(EScriptsOrder.LevelFragMain)]
    public class LevelFragMain : NeeMono
    {
        [Header("属性")]
        public Transform left;
        public Transform right;
        public BoxCollider groundCol;
        /// <summary>
        /// Filled at runtime in Awake rather than saved with the scene.
        /// </summary>
        [NonSerialized]
        public BlockMain[] blockArr;
        public MeshRenderer[] grounds;
        public MeshRenderer[] enemies;
        public MeshRenderer chessboard;
        public bool autoGround = true;
        public int totallyScore;

        [ContextMenu("计算分数")]
        public void GetAllBlocksSocre()
        {
        }

        protected void Awake()
        {
            // Descendants without a BlockMain map to null and are dropped; blocks at x = 3, -1, 2
            // end up ordered -1, 2, 3.
            blockArr = gameObject
                .Descendants()
                .Select(x => x.GetComponent<BlockMain>())
                .Where(x =>
                {
                    // Deactivation happens as a side effect inside the filter, so it runs only
                    // when ToArray enumerates the query.
                    if (x) x.gameObject.SetActive(false);
                    return x != null;
                })
                .OrderBy(x => x.transform.position.x)
                .ToArray();
        }
    }
}
