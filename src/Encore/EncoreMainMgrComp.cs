/*
 * Indexes every live EncoreMain by its encoreType cast to int, with one HashSet per type value.
 * Add creates the set the first time a type appears, and the set ignores duplicates. Remove looks
 * under the current encoreType, so changing that field after registering would make removal miss.
 * Emptied sets remain in the dictionary.
 */
using ETModel;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using ETModel.Encore;
using Spine.Unity;
using Sirenix.OdinInspector;
using ETModel.Encore;
using DG.Tweening;

using UniRx.Async;

using ETModel.Encore;
using ETModel.Encore;
using ETModel.Encore;
using Spine.Unity.Examples;
using Sirenix.Utilities;

namespace ETModel.Encore {
	public class EncoreMainMgrComp : MonoMgr<EncoreMainMgrComp> {
		public Dictionary<int, HashSet<EncoreMain>> allComposableMainDict;
		protected override void Awake() {
			base.Awake();
			allComposableMainDict = new Dictionary<int, HashSet<EncoreMain>>();
		}
		public void Add(EncoreMain composable) {
			if(allComposableMainDict.TryGetValue((int)composable.encoreType, out var hashSet)) {
				hashSet.Add(composable);
				return;
			}
			var newHashSet = new HashSet<EncoreMain>();
			newHashSet.Add(composable);
			allComposableMainDict.Add((int)composable.encoreType, newHashSet);
		}
		public void Remove(EncoreMain composable) {
			if(allComposableMainDict.TryGetValue((int)composable.encoreType, out var hashSet)) {
				hashSet.Remove(composable);
			}
		}
	}
}
