using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// A config table asset under Resources/_Configs. ConfigMgr keys it by ConfigType, the short
    /// name of its row type.
    /// </summary>
    public abstract class ConfigSO : ScriptableObject
    {
        public abstract string ConfigType { get; }

        public abstract IConfig GetOne();

        public abstract IEnumerable<IConfig> GetAll();

        public abstract bool TryGetById(int id, out IConfig config);
    }

    public abstract class ConfigSO<T> : ConfigSO where T : IConfig
    {
        public List<T> configs = new List<T>();

        /// <summary>
        /// Index by Id, built on first lookup.
        /// </summary>
        [NonSerialized]
        Dictionary<long, IConfig> dict;

        public override string ConfigType => typeof(T).Name;

        /// <summary>
        /// The first row; throws when the table is empty.
        /// </summary>
        public override IConfig GetOne()
        {
            return configs[0];
        }

        public override IEnumerable<IConfig> GetAll()
        {
            return configs.Cast<IConfig>();
        }

        /// <summary>
        /// A missing id gives false and a null config.
        /// </summary>
        public override bool TryGetById(int id, out IConfig config)
        {
            if (dict == null)
            {
                dict = new Dictionary<long, IConfig>();
                foreach (var item in configs)
                    dict[item.Id] = item;
            }
            return dict.TryGetValue(id, out config);
        }
    }
}
