/*
 * In Awake, groups the serialized pairs of block type and material into a material list per type.
 * TryGetMat hands out a random material for a block type and therefore depends on Awake having run
 * first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ETModel.Encore
{
    public class MatSet : NeeMono
    {
        [Serializable]
        struct KVPair
        {
            public EBlockType blockType;
            public Material material;
        }

        public static MatSet instance;
        [SerializeField] private List<KVPair> list;
        Dictionary<EBlockType, List<Material>> dict;

        protected void Awake()
        {
            dict = new Dictionary<EBlockType, List<Material>>();
            // Each pair is appended, repeats included: the pairs (A,m1), (A,m2) and (B,m3) give A
            // → [m1,m2] and B → [m3].
            foreach (var item in list)
            {
                if (dict.TryGetValue(item.blockType, out var ls))
                {
                    ls.Add(item.material);
                }
                else
                {
                    ls = new List<Material>();
                    ls.Add(item.material);
                    dict.Add(item.blockType, ls);
                }
            }

            instance = this;
        }

        public bool TryGetMat(EBlockType eBlockType, out Material mat)
        {
            if (dict.TryGetValue(eBlockType, out var ls))
            {
                if (ls.Count > 0)
                {
                    // Picks uniformly among the type's materials, so a material listed twice has
                    // twice the chance.
                    var rnd = UnityEngine.Random.Range(0, ls.Count);
                    mat = ls[rnd];
                    return true;
                }

                mat = null;
                return false;
            }

            mat = null;
            return false;
        }
    }
}
