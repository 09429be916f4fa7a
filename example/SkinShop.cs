// The dance shop's scene and prefab data: the main menu's shop button, the shop's close button and its slot buttons,
// with the clicks the inspector held (the stand-in UnityEvent keeps no inspector listeners, so they are added here),
// and the shop's lines on `screen` (the preview dance and the live camera).
using System.IO;
using System.Linq;
using Cinemachine;
using ETModel;
using ETModel.Encore;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class SkinShop
    {
        /// <summary>The main menu's shop button: its click opens the shop (UIType.UI_Skin), an Addressables panel.</summary>
        public static void MenuButton(GameObject process) =>
            Make.Button(process, "Skins").onClick.AddListener(() => Game.uiMgr.CreateMain(UIType.UI_Skin).Forget());

        /// <summary>The shop prefab's close button, and the clicks of each copy of the shop and of its slots.</summary>
        public static void Prefab(GameObject shop, UI_SkinSlot slotPrefab)
        {
            var close = Make.Button(shop, "Close");
            Make.Add<SkinShopClicks>(shop, c => c.close = close);
            Make.Add<SkinShopClicks>(slotPrefab.gameObject, c => c.slot = slotPrefab);
        }

        /// <summary>The preview runner (shown or not, its state and the dance on its win clip) and the live virtual camera.</summary>
        public static void Print(TextWriter o)
        {
            var skin = Object.FindObjectOfType<PlayerSkin>();
            if (skin)
            {
                var ov = skin.anim.runtimeAnimatorController as AnimatorOverrideController;
                var info = skin.anim.GetCurrentAnimatorStateInfo(0);
                var states = new[] { "Idle", "Replay", "Win" }.Concat(ov && ov.runtimeAnimatorController ? ov.runtimeAnimatorController.animationClips.Select(c => c.name) : Enumerable.Empty<string>());
                o.WriteLine($"preview {(skin.render.enabled ? "shown" : "hidden")} state {states.FirstOrDefault(info.IsName) ?? "-"} dance {(ov ? ov["p_win"]?.name : null) ?? "-"}");
            }
            var cam = Object.FindObjectsOfType<CinemachineVirtualCamera>().FirstOrDefault(c => c.isActiveAndEnabled);
            o.WriteLine($"camera {(cam ? cam.name : "-")}");
        }
    }

    /// <summary>
    /// Wires a prefab copy's buttons when it wakes, as Unity's persistent (inspector) listeners would: the shop's close
    /// button closes the shop, a slot's button selects its slot (UI_SkinSlot.OnSelect).
    /// </summary>
    class SkinShopClicks : MonoBehaviour
    {
        public Button close;
        public UI_SkinSlot slot;

        void Awake()
        {
            if (close) close.onClick.AddListener(() => Game.uiMgr.Close(UIType.UI_Skin).Forget());
            if (slot) slot.btn.onClick.AddListener(slot.OnSelect);
        }
    }
}
