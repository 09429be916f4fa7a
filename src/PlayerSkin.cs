/*
 * Shows the player's skinned model for the skin panel and the preview dance. Each time it restores
 * the animator's pose captured in Awake and scales the model up from zero over 0.2 s. Hiding the
 * panel only turns the renderer off.
 */
namespace ETModel
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    public class PlayerSkin : MonoSingleton<PlayerSkin>
    {
        public Animator anim;

        public SkinnedMeshRenderer render;

        public Quaternion defaultRot;
        public Vector3 defaultPos;

        public Tween _t;
        private void Awake()
        {
            defaultPos = this.anim.transform.localPosition;
            defaultRot = anim.transform.localRotation;
        }
        void Start()
        {
            Game.delegateMgr.Sub<Button>(this, SkinPanelHide, nameof(SkinPanelHide));
            Game.delegateMgr.Sub<Button>(this, SkinPanelShow, nameof(SkinPanelShow));
            Game.delegateMgr.Sub<AllDelegate.PreviewDance>(this, OnPreviewDance);
        }

        /// <summary>
        /// Replay is set first and Win two frames later, so the two triggers fall in different
        /// frames; the pop-in tween plays in between.
        /// </summary>
        private async void OnPreviewDance(AllDelegate.PreviewDance obj)
        {
            anim.SetTrigger("Replay");
            anim.transform.localPosition = defaultPos;
            anim.transform.localRotation = defaultRot;
            anim.transform.localScale = Vector3.zero;
            _t?.Kill();
            _t = anim.transform.DOScale(1f, 0.2f);
            await UniRx.Async.UniTask.DelayFrame(2);
            anim.SetTrigger("Win");

        }

        private async void SkinPanelShow(Button obj)
        {
            anim.transform.localPosition = defaultPos;
            anim.transform.localRotation = defaultRot;
            anim.transform.localScale = Vector3.zero;

            // Killing the old tween lets a repeated show restart the scale-up from zero.
            _t?.Kill();
            _t = anim.transform.DOScale(1f, 0.2f);
            render.enabled = true;
        }

        private void SkinPanelHide(Button obj)
        {
            render.enabled = false;
        }
    }
}
