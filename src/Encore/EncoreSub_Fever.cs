/*
 * Counts fever pickups while no fever is active and starts a timed fever on every third one.
 * Update then counts the fever down, broadcasts the remaining fraction, and fires FeverEnd with a
 * colour change when it expires. Pickups that arrive during a fever are ignored.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;
using ETModel.Common;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class EncoreSub_Fever : EncoreSub
    {
        public int feverIndex = 0;
        public float feverTimer;
        public float duration;
        public bool isOnFever;

        private void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnNew);
            Game.delegateMgr.SubAcion(this, OnCollectFever, "CollectFever");
        }

        private void OnNew(AllDelegate.GameStartNew obj)
        {
            // isOnFever is not cleared here, so a fever that is still running ends on the next
            // Update because its timer drops below zero.
            feverTimer = 0f;
            duration = 0f;
            feverIndex = 0;
        }

        public void OnCollectFever()
        {
            if (!isOnFever)
            {
                feverIndex++;
                if (Game.GetMgr(out EncoreAudioMgrComp audioMgr))
                {
                    // Pitch rises with the count: 0.9, then 1.15, then 1.4 on the third pickup.
                    var pitch = 0.65f + feverIndex * 0.25f;
                    audioMgr.TryPlay("fx_yo4", true, pitch, 0.7f);
                }
                SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.MediumImpact);
                Game.delegateMgr.Fire(feverIndex, "FeverIndex");
                // FeverIndex is fired with 3 before the count resets, so listeners see the third
                // step.
                if (feverIndex > 2)
                {
                    feverIndex = 0;
                    if (LevelTestHelper.instance.isObs)
                    {
                        Fever(LevelTestHelper.instance.feverTime);
                    }
                    else
                    {
                        Fever(4.2f);
                    }
                }
            }
        }

        public void Fever(float duration)
        {
            // Zero or negative durations start nothing.
            if (duration > 0)
            {
                this.duration = duration;
                feverTimer = duration;
                isOnFever = true;
                Game.delegateMgr.Fire(this, "Fever");
                ColorSet.instance.Change(true, 0.3f);
            }
        }

        private void Update()
        {
            if (isOnFever)
            {
                feverTimer -= Time.deltaTime;
                if (feverTimer >= 0)
                {
                    // The ratio runs from 1 down to 0 over the fever, and the divisor is never
                    // below 0.5.
                    var ratio = feverTimer / Mathf.Max(0.5f, duration);
                    Game.delegateMgr.Fire(ratio, "FeverRatio");
                }
                else
                {
                    isOnFever = false;
                    Game.delegateMgr.FireAction("FeverEnd");
                    ColorSet.instance.Change(false, 0.3f);
                }
            }
        }
    }
}
