/*
 * Loads every ConfigSO asset under the Resources folder "_Configs" at Awake and indexes them by
 * their ConfigType string. It then asks the game process manager to advance to its preload step.
 * All lookups use the requested type's short Name as the key, so a table is found only if its
 * ConfigType equals that name. The generic methods cast the results of the Type-based ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ETModel;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ETModel {
    public class ConfigMgr : MonoMgr<ConfigMgr> {

        [NonSerialized]
        public ConfigSO[] configArr;

        Dictionary<string, ConfigSO> allConfig;
		protected override async void Awake() {
            base.Awake();
            allConfig = new Dictionary<string, ConfigSO>();

            configArr = Resources.LoadAll<ConfigSO>("_Configs");
            Log.Debug($"Configs count: {configArr.Length}");

            foreach (var item in configArr) {
                // Dictionary.Add throws if two assets share a ConfigType, which stops the rest of
                // Awake, including the PreloadNext trigger.
                allConfig.Add(item.ConfigType, item);
            }

            if (Game.GetMgr(out GameProcessMgrComp mgr)) {
                // Runs only after every table is indexed, so whatever the trigger starts can
                // already read configs.
                await mgr.TryFire(GameProcessMgrComp.Trigger.PreloadNext);
            }
        }

		public T GetOne<T>() where T : IConfig {
            return (T)GetOne(typeof(T));
        }
		public T Get<T>(int id) where T : IConfig {
            return (T)Get(typeof(T), id);
        }
        /// <summary>
        /// Returns true only when the table exists and holds the id.
        /// </summary>
        public bool TryGet<T>(int id, out T c) where T : IConfig {
            if (allConfig.TryGetValue(typeof(T).Name,out ConfigSO configSO)) {
				bool has = configSO.TryGetById(id, out IConfig config);
                // The cast runs even when the id is missing, so c gets whatever TryGetById left in
                // config.
                c = (T)config;
				return has;
            }
            c= default(T);
            return false;
        }
        public IEnumerable<T> GetAll<T>() where T : IConfig {
            return GetAll(typeof(T)).Cast<T>();
        }

        public IConfig GetOne(Type type) {
            if (!allConfig.TryGetValue(type.Name, out ConfigSO config)) {
                throw new Exception("ConfigComponent not found key: " + type.FullName);
            }
            return config.GetOne();
        }
        public IConfig Get(Type type, int id) {
            if (!allConfig.TryGetValue(type.Name, out ConfigSO config)) {
                throw new Exception("ConfigComponent not found key: " + type.FullName);
            }
			// Unlike GetOne, a missing id does not throw; the caller gets whatever TryGetById left
			// in the out value.
			config.TryGetById(id, out IConfig config_);
            return config_;
        }
		public bool TryGet(Type type, int id, out IConfig c) {
			if (!allConfig.TryGetValue(type.Name, out ConfigSO config)) {
                c = null;
                return false;
			}
            return config.TryGetById(id, out c);
		}
		public IEnumerable<IConfig> GetAll(Type type) {
            if (!allConfig.TryGetValue(type.Name, out ConfigSO config)) {
                throw new Exception("ConfigComponent not found key: " + type.FullName);
            }
            return config.GetAll();
        }
    }
}
