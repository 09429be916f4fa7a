/*
 * Config categories: an abstract base reports which config type it holds and returns one entry,
 * all entries or the entry for an id. A generic version serves these from a dictionary keyed by
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute: BaseAttribute
    {
        public ConfigAttribute(int type)
        {
            
        }
    }

    public abstract class ACategory
    {
        public abstract Type ConfigType { get; }
        
        public abstract IConfig GetOne();
        
        public abstract IConfig[] GetAll();

        public abstract IConfig TryGet(int id);
    }

    public abstract class ACategory<T> : ACategory where T : IConfig
    {
        /// <summary>
        /// This class never assigns dict, so a subclass must fill it before any lookup.
        /// </summary>
        protected Dictionary<long, IConfig> dict;

        public override Type ConfigType => typeof (T);

        public override IConfig TryGet(int id)
        {
            // The int id widens to the long key; a missing id returns null rather than throwing.
            if (!dict.TryGetValue(id, out IConfig iConfig))
            {
                return null;
            }
            return iConfig;
        }

        public override IConfig[] GetAll()
        {
            return this.dict.Values.ToArray();
        }

        public override IConfig GetOne()
        {
            // First throws InvalidOperationException when the dictionary is empty.
            return this.dict.Values.First();
        }
    }
}
