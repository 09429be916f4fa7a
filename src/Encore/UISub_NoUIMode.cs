/*
 * In no-UI test mode, adds a CanvasGroup with alpha 0 to this object, hiding its UI without
 * deactivating it.
 */
using UnityEngine;

namespace ETModel.Encore {
	public class UISub_NoUIMode :NeeMono {
		void Start() {
			if (LevelTestHelper.instance.isNoUIMode) {
				gameObject.AddComponent<CanvasGroup>().alpha = 0;
			}
		}
	}
}
