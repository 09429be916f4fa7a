/*
 * Adjusts the active Lightweight pipeline asset's render scale and shadow distance from a
 * frame-rate figure. The figure comes from the PlayerPrefs key "Fps" at Start and each time the
 * application regains focus; it defaults to 45, and a negative value is replaced with 45. It also
 * comes from UISub_Fps messages received through Game.delegateMgr. OnFps picks a tier, and
 * LwrpSettings.Set writes it to the asset that GraphicsSettings currently holds.
 */
using UnityEngine.Rendering.LWRP;
using UnityEngine.Rendering;
using UnityEngine;

namespace ETModel.Encore
{
    public class LwrpSet : NeeMono
    {
        public class LwrpSettings
        {
            public int shadowDistance = 40;

            public ShadowCascadesOption shadowCascadeOption;

            public int msaaSampleCount = 4;

            public float renderScale = 1f;

            /// <summary>
            /// Copies only shadowDistance and renderScale onto the asset.
            /// </summary>
            public void Set(LightweightRenderPipelineAsset pipelineAsset)
            {
                pipelineAsset.shadowDistance = shadowDistance;
                pipelineAsset.renderScale = renderScale;
            }
        }

        [SerializeField]
        LightweightRenderPipelineAsset assetHigh;
        [SerializeField]
        LightweightRenderPipelineAsset assetMid;
        [SerializeField]
        LightweightRenderPipelineAsset assetLow;

        /// <summary>
        /// This is read on each use, so it follows whichever pipeline asset GraphicsSettings holds
        /// at that moment. It is null when that asset is not a LightweightRenderPipelineAsset.
        /// </summary>
        LightweightRenderPipelineAsset asset => GraphicsSettings.renderPipelineAsset as LightweightRenderPipelineAsset;

        LwrpSettings st = null;
        private static Vector2 screenSize;

        void Start()
        {
            screenSize = new Vector2(Screen.width, Screen.height);
            st = new LwrpSettings();
            var fps = PlayerPrefs.GetInt("Fps", 45);
            fps = fps < 0 ? 45 : fps;
            OnFps(fps);
            // Because of the null-conditional, no subscription is made when delegateMgr does not
            // exist yet, and then only Start and focus changes apply a setting.
            Game.delegateMgr?.Sub<(UISub_Fps, int)>(this, OnUIFPs);
        }

        private void OnUIFPs((UISub_Fps, int) obj)
        {
            OnFps(obj.Item2);
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                var fps = PlayerPrefs.GetInt("Fps", 45);
                fps = fps < 0 ? 45 : fps;
                OnFps(fps);
            }
        }

        void OnFps(int avg)
        {
            st = st ?? new LwrpSettings();
            Log.Debug($"change lwrp ： {avg}");
            // Requires LevelTestHelper.instance to exist before any call.
            if (LevelTestHelper.instance.isObs)
            {
                st.shadowDistance = 20;
                st.renderScale = 1f;
                st.Set(this.asset);
                return;
            }
            
            // The tiers from 43 to 56 set only renderScale, so shadowDistance keeps the value left
            // by the previous call. On a fresh st, the default of 45 falls into the >42 tier,
            // giving scale 0.84 with shadow distance still 40. A prior call at 39 or below leaves
            // the shadow distance at 0.
            if (avg > 56)
            {
                st.shadowDistance = 18;
                st.renderScale = 1f;
            }
            else if (avg > 52)
            {
                st.shadowDistance = 15;
                st.renderScale = 0.96f;
            }
            else if (avg > 48)
            {
                st.renderScale = 0.92f;
            }
            else if (avg > 45)
            {
                st.renderScale = 0.88f;
            }
            else if (avg > 42)
            {
                st.renderScale = 0.84f;
            }
            else if (avg > 39)
            {
                st.shadowDistance = 0;
                st.renderScale = 0.81f;
            }
            else if (avg > 36)
            {
                st.shadowDistance = 0;
                st.renderScale = 0.74f;
            }
            else if (avg > 33)
            {
                st.shadowDistance = 0;
                st.renderScale = 0.66f;
            }
            else if (avg > 29)
            {
                st.shadowDistance = 0;
                st.renderScale = 0.62f;
            }
            else
            {
                st.shadowDistance = 0;
                st.renderScale = 0.57f;
            }
            st.Set(this.asset);
        }
    }
}
