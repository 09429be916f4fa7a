/*
 * Keeps a scene-wide table of named audio clips, reachable through the static Instance that Awake
 * sets. In the editor, OnValidate copies each entry's clip name into fxName, so the name follows
 * the assigned clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{

    [ScrptsOrder(EScriptsOrder.Helper, 0)]
    public class AudioSet : NeeMono
    {
        public static AudioSet Instance;
        protected void Awake()
        {
            Instance = this;
        }

        void OnValidate()
        {
            if (List != null)
            {
                for (int i = 0; i < List.Count; i++)
                {
                    var item = List[i];
                    // Entries with no clip keep whatever fxName was typed.
                    if (item.clip)
                    {
                        item.fxName = item.clip.name;
                    }
                }
            }


        }
        [System.Serializable]
        public class KVPair
        {
            public string fxName;
            public AudioClip clip;
        }

        public List<KVPair> List;
    }


}
