/*
 * Constant feature flags. IsFB, IsAudienceNetwork and IsNativePlugin each always return true.
 */
using UnityEngine;

namespace ETModel.Encore {
	public static class SdkDefine {
		public static bool IsFB {
			get {
				return true;
			}
		}
		public static bool IsAudienceNetwork { get => true; }

		public static bool IsNativePlugin { get => true; }
	}
}
