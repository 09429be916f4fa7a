/*
 * Scales the ball and retunes the camera distance and several EncoreMain movement values from one
 * expansion amount, and tilts the virtual camera's Dutch angle with the object's z position every
 * physics step. Start caches the camera's framing transposer and hooks level-data resets to
 * GameStartNew and GameEntry. SetExpansion has to run after Start because it writes through that
 * cached transposer.
 */
using Cinemachine;
using DG.Tweening;
using ETModel.Common;
using UniRx;
using UnityEngine;
namespace ETModel.Encore
{
    public class EncoreSub_Expansion : EncoreSub
    {
        public static EncoreSub_Expansion instance;

        private NumExpansionConfig numExpansionConfig => Game.SingletonMgrComp.numExpansionConfig;

        private LevelData dt => Game.SingletonMgrComp.currentLevelDt;
        public CinemachineVirtualCamera cmv;

        private CinemachineFramingTransposer CinemachineFramingTransposer;
        Vector3 targetScale;
        FollowMove follow;

        /// <summary>
        /// The static instance points at whichever component ran Awake last.
        /// </summary>
        protected void Awake() => instance = this;

        private Transform player => encoreMain.player;

        private void Start()
        {
            CinemachineFramingTransposer = cmv.GetCinemachineComponent<CinemachineFramingTransposer>();
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this,
                (AllDelegate.GameStartNew _) => { ResetValue(); });

            Game.delegateMgr.Sub<AllDelegate.GameEntry>(this,
                (AllDelegate.GameEntry _) => { ResetValue(); });
        }

        private void ResetValue()
        {
            Game.SingletonMgrComp.LevelDt_Reset();
        }

        private void FixedUpdate()
        {
            // Dutch roll is -0.35 per unit of z, limited to ±7: z = 10 gives -3.5, and any |z| of
            // 20 or more hits the limit.
            cmv.m_Lens.Dutch = Mathf.Clamp(-transform.position.z * 0.35f, -7f, 7f);
        }


        public void SetExpansion(float value)
        {
            // Each value follows init × (1 + expan × value), so value 0 yields the configured
            // base; with scaleExpan 0.5, value 1 gives 1.5 × scaleInit.
            targetScale = Vector3.one * numExpansionConfig.scaleInit * (1f + numExpansionConfig.scaleExpan * value);
            transform.localScale = targetScale;
            CinemachineFramingTransposer.m_CameraDistance = numExpansionConfig.camInit * (1f + numExpansionConfig.camExpan * value);
            encoreMain.encoreSettings.minOffset = numExpansionConfig.limitInit * (1f + numExpansionConfig.limitExpan * value);
            encoreMain.playerDistance = numExpansionConfig.pDisInit * (1f + numExpansionConfig.pDisExpan * value);
            encoreMain.blockComposeMoveDisModifier = numExpansionConfig.compDisInit * (1f + numExpansionConfig.compDisExpan * value);
        }
    }
}
