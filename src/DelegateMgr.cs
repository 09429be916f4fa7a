/*
 * Keeps a publish-subscribe registry in which each subscription is keyed by a string plus a target
 * object that defaults to Game.Instance. Typed events derive the string from the payload type's
 * Name, optionally with a suffix; they store handlers in eveDict and are raised by Fire or
 * FireAsync. Parameterless actions use the caller's string as is, live in eveDict2 and are raised
 * by FireAction. keysDict records every key each subscriber used in either table, so UnSubAll can
 * undo them together. The Fire methods only log an error until Game.isInited is true.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;

namespace ETModel
{
    public class DelegateMgr : NeeManager
	{
		/// <summary>
		/// Inner dictionaries are keyed by subscriber, so one subscriber holds at most one handler
		/// per key and target.
		/// </summary>
		public readonly Dictionary<(string, IDelegate), Dictionary<IDelegate, Delegate>> eveDict = new Dictionary<(string, IDelegate), Dictionary<IDelegate, Delegate>>();
		public readonly Dictionary<(string, IDelegate), Dictionary<IDelegate, Action>> eveDict2 = new Dictionary<(string, IDelegate), Dictionary<IDelegate, Action>>();
		/// <summary>
		/// Shared by both tables. UnSubAll removes a key string recorded here from eveDict and
		/// eveDict2 alike.
		/// </summary>
		public readonly Dictionary<IDelegate, HashSet<(string, IDelegate)>> keysDict = new Dictionary<IDelegate, HashSet<(string, IDelegate)>>();

		public override void Dispose() {
			eveDict.Clear();
			eveDict2.Clear();
			base.Dispose();
		}

		#region Event
		private void _SubCore<T>(IDelegate compId, Delegate action, string extraKey = null, IDelegate targerId = null) {
			targerId = targerId ?? Game.Instance;
			// Example: Sub<int>(c, h, "hp") stores h under ("Int32_hp", Game.Instance). Tuple
			// payloads all map to their generic type name, such as ValueTuple`2 for any pair, and
			// Fire tells them apart by delegate type.
			extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).Name : typeof(T).Name + "_" + extraKey;

			if (eveDict.TryGetValue((extraKey, targerId), out Dictionary<IDelegate, Delegate> tempD)) {
				// Dictionary.Add throws if compId already has a handler under this key and target,
				// so a handler must be unsubscribed before it can be replaced.
				tempD.Add(compId, action);
			} else {
				var tmp = new Dictionary<IDelegate, Delegate>();
				tmp.Add(compId, action);
				eveDict.Add((extraKey, targerId), tmp);
			}

			//记录订阅
			if (keysDict.TryGetValue(compId, out HashSet<(string, IDelegate)> keys)) {
				keys.Add((extraKey, targerId));
			} else {
				var tKeys = new HashSet<(string, IDelegate)>();
				tKeys.Add((extraKey, targerId));
				keysDict.Add(compId, tKeys);
			}
		}
		/// <summary>
		/// 事件订阅
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="action"></param>
		/// <param name="extraKey"></param>
		public void Sub<T>(IDelegate compId, Action<T> action, string extraKey = null, IDelegate targerId = null) {
			targerId = targerId ?? Game.Instance;
			_SubCore<T>(compId, action, extraKey, targerId);
		}
		public void Sub<T>(IDelegate compId, Func<T, UniTask> action, string extraKey = null, IDelegate targerId = null) {
			targerId = targerId ?? Game.Instance;
			_SubCore<T>(compId, action, extraKey, targerId);
		}
		/// <summary>
		/// 事件移除
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="action"></param>
		/// <param name="extraKey"></param>
		public void UnSub<T>(IDelegate compId, Delegate action, string extraKey = null, IDelegate targerId = null) {
			targerId = targerId ?? Game.Instance;
			extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).Name : typeof(T).Name + "_" + extraKey;
			if (eveDict.TryGetValue((extraKey, targerId), out Dictionary<IDelegate, Delegate> tempD)) {
				// Removal is by compId alone; the action argument is not compared.
				tempD.Remove(compId);
				if (tempD.Count == 0) {
					// Empty inner tables are dropped, so later lookups for the key take the
					// not-found path.
					eveDict.Remove((extraKey, targerId));
				}
			} else {
				Log.Debug("不存在delegate： " + extraKey);
			}
			//移除记录
			if (keysDict.TryGetValue(compId, out HashSet<(string, IDelegate)> keys)) {
				keys.Remove((extraKey, targerId));
				if (keys.Count == 0) {
					keysDict.Remove(compId);
				}
			}
		}
		/// <summary>
		/// 移除与该对象订阅的所有监听器
		/// </summary>
		/// <param name="compId">挂载的对象</param>
		public void UnSubAll(IDelegate compId) {
			if (keysDict.TryGetValue(compId, out HashSet<(string, IDelegate)> keys)) {
				foreach (var item in keys) {
					if (eveDict.TryGetValue(item, out Dictionary<IDelegate, Delegate> tempD)) {
						tempD.Remove(compId);
						if (tempD.Count == 0) {
							eveDict.Remove(item);
						}
					}
					if (eveDict2.TryGetValue(item, out Dictionary<IDelegate, Action> tempD2)) {
						tempD2.Remove(compId);
						if (tempD2.Count == 0) {
							eveDict2.Remove(item);
						}
					}
				}

				keys.Clear();
				keysDict.Remove(compId);
			}
		}
		/// <summary>
		/// 派发泛类型事件
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <param name="extraKey"></param>
		public UniTask FireAsync<T>(T obj, string extraKey = null, IDelegate targerId = null) {
			// Before Game.isInited the event is lost, not queued, and the returned task is already
			// complete.
			if (!Game.isInited) {
				Log.Error("尚未初始化完成");
				return UniTask.CompletedTask;
			}

			targerId = targerId ?? Game.Instance;
			extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).Name : typeof(T).Name + "_" + extraKey;
			var task = new List<UniTask>();

			if (eveDict.TryGetValue((extraKey, targerId), out Dictionary<IDelegate, Delegate> tempD)) {
				// Synchronous handlers run right away in dictionary order; async ones are started
				// and collected, so the returned task finishes when all of them have finished.
				// A copy is walked, so a handler may subscribe or unsubscribe while it runs.
				foreach (var item in new List<Delegate>(tempD.Values)) {
					// Only handlers whose delegate type matches T exactly run. A Sub<(A,int)>
					// handler is skipped when Fire<(B,int)> shares its key.
					if (item is Action<T> action) {
						action?.Invoke(obj);
					} else if (item is Func<T, UniTask> func) {
						task.Add(func(obj));
					}
				}

				return UniTask.WhenAll(task); 
			}
			return UniTask.CompletedTask;
		}


		public void Fire<T>(T obj, string extraKey = null, IDelegate targerId = null) {
			if (!Game.isInited) {
				Log.Error("尚未初始化完成");
				return;
			}
			targerId = targerId ?? Game.Instance;
			extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).Name : typeof(T).Name + "_" + extraKey;
		
			if (eveDict.TryGetValue((extraKey, targerId), out Dictionary<IDelegate, Delegate> tempD)) {
				foreach (var item in new List<Delegate>(tempD.Values)) {
					if (item is Action<T> action) {
						action?.Invoke(obj);
					} else if (item is Func<T, UniTask> func) {
						// The async handler is started but not awaited, so Fire returns before it
						// finishes and does not observe its failures.
						_ = func(obj);
					}
				}
			}
		}
		#endregion

		#region No Event


		public void SubAcion(IDelegate compId, Action action, string key, IDelegate targerId = null) {
			targerId = targerId ?? Game.Instance;

			// Unlike Sub, the key is used exactly as given, with no type name added.
			if (eveDict2.TryGetValue((key, targerId), out  Dictionary<IDelegate, Action> tempD)) {
				// Add throws if compId already has an action under this key and target.
				tempD.Add(compId, action);
			} else {
				var t = new Dictionary<IDelegate, Action>();
				t.Add(compId, action);
				eveDict2.Add((key, targerId), t);
			}

			//记录订阅
			if (keysDict.TryGetValue(compId, out HashSet<(string, IDelegate)> keys)) {
				keys.Add((key, targerId));
			} else {
				var tKeys = new HashSet<(string, IDelegate)>();
				tKeys.Add((key, targerId));
				keysDict.Add(compId, tKeys);
			}
		}
		public void UnSubAction(IDelegate compId, Delegate action, string key, IDelegate targerId = null) {
			targerId = targerId ?? Game.Instance;
			// As with UnSub, removal is by compId; the action argument is not used.
			if (eveDict2.TryGetValue((key, targerId), out Dictionary<IDelegate, Action> tempD)) {
				tempD.Remove(compId);
				if (tempD.Count == 0) {
					eveDict2.Remove((key, targerId));
				}
			} else {
				Log.Debug("不存在delegate： " + key);
			}
			//移除记录
			if (keysDict.TryGetValue(compId, out HashSet<(string, IDelegate)> keys)) {
				keys.Remove((key,targerId));
				if (keys.Count == 0) {
					keysDict.Remove(compId);
				}
			}
		}

		public void FireAction(string key, IDelegate targerId = null) {
            if (!Game.isInited) {
                Log.Error("尚未初始化完成");
                return;
            }
            targerId = targerId ?? Game.Instance;
			if (eveDict2.TryGetValue((key, targerId), out Dictionary<IDelegate, Action> tempD)) {
				// A copy of the values is walked, so an action may subscribe or unsubscribe while
				// it runs.
				foreach (var item in new List<Action>(tempD.Values)) {
                    item?.Invoke();
				}
			}
        }
		#endregion
	}
}
