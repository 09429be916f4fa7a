/*
 * Plays the end-of-level effects when the game-end UI pops. A win starts particle groups one after
 * another and plays each animator's win clip; a loss plays only the lose clip. The play methods
 * are async void, so they run on their own and the handler returns at once. Start also stores the
 * component in the static instance.
 */
namespace ETModel
{
    using UniRx.Async;
    using System.Collections.Generic;
    using UnityEngine;

    public class EndPointVFX : NeeMono
    {
        public const int interval = 1500;

        public static EndPointVFX instance;

        public Transform goldtarget;

        public ParticleSystem groundG1;

        public ParticleSystem groundG2;

        public ParticleSystem groundG3;

        public ParticleSystem onceGroup;

        public List<Animator> animList;
        void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, OnGameEndUIPop);
            instance = this;
        }

        private void OnGameEndUIPop(AllDelegate.GameEndUIPop obj)
        {
            if (obj.isWin)
            {
                PlayWinParticles();
                PlayWinAnims();
                return;
            }

            PlayLoseAnims();
        }

        /// <summary>
        /// Groups start 1500 ms apart: onceGroup at 0, groundG1 at 1.5 s, groundG2 at 3 s, and
        /// groundG3 at 4.5 s, the last only if it is assigned.
        /// </summary>
        private async void PlayWinParticles()
        {
            this.onceGroup?.gameObject?.SetActive(true);
            this.onceGroup?.Play();
            await UniTask.Delay(interval);
            this.groundG1?.gameObject?.SetActive(true);
            this.groundG1?.Play();
            await UniTask.Delay(interval);
            this.groundG2?.gameObject?.SetActive(true);
            this.groundG2?.Play();
            await UniTask.Delay(interval);
            if (this.groundG3)
            {
                this.groundG3?.gameObject?.SetActive(true);
                this.groundG3?.Play();
            }
        }

        private async void PlayWinAnims()
        {
            await UniTask.Delay(200);
            // After 200 ms the animators start in list order, 500 ms apart: at 0.2 s, 0.7 s, 1.2 s
            // and so on.
            foreach (var a in animList)
            {
                a.Play("chuizi_win");

                await UniTask.Delay(500);
            }
        }

        private async void PlayLoseAnims()
        {
            await UniTask.Delay(200);
            foreach (var a in animList)
            {
                a.Play("chuizi_lose");
                await UniTask.Delay(333);
            }
        }
    }
}
