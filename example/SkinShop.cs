// The dance shop's prefab data: its slot buttons, with the click the inspector held (the stand-in UnityEvent keeps no
// inspector listeners, so it is added here), and the shop's lines on `screen` (the preview dance and the live camera).
using System.IO;
using System.Linq;
using Cinemachine;
using ETModel;
using ETModel.Encore;
using UnityEngine;

namespace Example
{
    static class SkinShop
    {
        /// <summary>The click of each copy of the shop's slot.</summary>
        public static void Prefab(UI_SkinSlot slotPrefab) => Make.Add<SkinShopClicks>(slotPrefab.gameObject, c => c.slot = slotPrefab);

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
    /// Wires a slot copy's button when it wakes, as Unity's persistent (inspector) listener would: it selects its slot
    /// (UI_SkinSlot.OnSelect).
    /// </summary>
    class SkinShopClicks : MonoBehaviour
    {
        public UI_SkinSlot slot;

        void Awake() => slot.btn.onClick.AddListener(slot.OnSelect);
    }
}
