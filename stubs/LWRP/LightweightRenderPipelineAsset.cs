// Stand-in for the Lightweight Render Pipeline asset (namespace UnityEngine.Rendering.LWRP) (renderer replaced; see README): settings are kept.
namespace UnityEngine.Rendering.LWRP
{
    public enum ShadowCascadesOption { NoCascades, TwoCascades, FourCascades }

    public class LightweightRenderPipelineAsset : RenderPipelineAsset
    {
        public float shadowDistance { get; set; } = 50f;
        public float renderScale { get; set; } = 1f;
    }
}
