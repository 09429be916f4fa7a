/*
 * Shows this panel when a "Fever" event fires and closes it on "FeverEnd", so it is visible only
 * while fever lasts.
 */
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore {
	public class UISub_FeverFx : UISub {
		void Start() {
			Game.delegateMgr.SubAcion(this, OnFeverEnd, "FeverEnd");
			Game.delegateMgr.Sub<EncoreSub_Fever>(this, OnFever, "Fever");
		}
		void OnFeverEnd() {
			Game.uiMgr.Close(main.UIType);
		}

		void OnFever(EncoreSub_Fever obj) {
			Game.uiMgr.Show(main.UIType);
		}
	}
}
