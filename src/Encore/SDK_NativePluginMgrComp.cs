/*
 * Manager component that adds no members beyond MonoMgr.
 */
using ETModel;
using Sirenix.OdinInspector;
using ETModel.Encore;
using UnityEngine.Purchasing;
using UnityEngine;

namespace ETModel.Encore {
	public class SDK_NativePluginMgrComp : MonoMgr<SDK_NativePluginMgrComp> {



	}
}
