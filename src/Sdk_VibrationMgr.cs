/*
 * Plays Nice Vibrations haptics with a cooldown. The constructor hooks Update into Game.onUpdate
 * to accumulate time, and Shake fires only when recent fps is at least 30, the player's shake
 * setting is on, and more than cd seconds have passed.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Serialization;

namespace ETModel
{
    public class Sdk_VibrationMgr : NeeManager
    {
        public enum EHapticTypes
        {
            Selection,
            Success,
            Warning,
            Failure,
            LightImpact,
            MediumImpact,
            HeavyImpact,
        }

        /// <summary>
        /// Starts at 0, so any Shake within 0.25 seconds of construction is skipped.
        /// </summary>
        public float Timer = 0;

        public float cd = 0.25f;

        public Sdk_VibrationMgr()
        {
            Game.onUpdate += Update;
        }

        public override void Dispose()
        {
            base.Dispose();
            Game.onUpdate -= Update;
        }

        public void Shake(EHapticTypes hapticTypes)
        {
            int fps = Game.GetMgr<FpsMgr>().lastFps(5, 40);
            if (fps < 30)
            {
                return;
            }

            var onOff = Game.GetMgr<CommonMgr>().m_playerDt.isShakeOn;
            if (onOff && Timer > cd)
            {
                Timer = 0;
                MMVibrationManager.Haptic((HapticTypes)hapticTypes);
            }
        }

        void Update()
        {
            Timer += Time.deltaTime;
        }
    }
}
