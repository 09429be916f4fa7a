/*
 * Switches between two Cinemachine virtual cameras as the skin panel is shown or hidden, listening
 * for the "SkinPanelShow" and "SkinPanelHide" button events. cam1 is the normal view and cam2 is
 * the skin view. After each state change exactly one of their GameObjects is active.
 */
using Cinemachine;
using DG.Tweening;
using ETModel;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class CameraMgrComp : MonoMgr<CameraMgrComp>
    {
        public enum EState
        {
           Normal,
           SKin,
        }

        public CinemachineVirtualCamera cam1;
        public CinemachineVirtualCamera cam2;
        public EState s;
        void Start()
        {
            // Start only records Normal and doesn't touch the cameras, so the scene's initial
            // active flags hold until the first change.
            s = EState.Normal;
            Game.delegateMgr.Sub<Button>(this, SkinPanelHide, "SkinPanelHide");
            Game.delegateMgr.Sub<Button>(this, SkinPanelShow, "SkinPanelShow");
        }

        private void SkinPanelShow(Button obj)
        {
            ChangeState(EState.SKin);
        }

        private void SkinPanelHide(Button obj)
        {
            ChangeState(EState.Normal);
        }

        public void ChangeState(EState state)
        {
            // A request for the current state is ignored.
            if (s == state)
            {
                return;
            }
            s = state;
            switch (s)
            {
                case EState.Normal:
                    cam1.gameObject.SetActive(true);
                    cam2.gameObject.SetActive(false);
                    break;
                case EState.SKin:
                    cam2.gameObject.SetActive(true);
                    cam1.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }

    }

}
