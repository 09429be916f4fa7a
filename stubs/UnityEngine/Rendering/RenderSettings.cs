// Stand-in for UnityEngine's RenderSettings, Gizmos and UnityEngine.Rendering's GraphicsSettings, RenderPipelineAsset (engine replaced; see README). Settings are kept; gizmos draw nothing.
namespace UnityEngine
{
    /// <summary>
    /// RenderSettings.fogColor and GraphicsSettings.renderPipelineAsset go back to their starting
    /// values whenever the EngineLoop.ResetHooks handlers run.
    /// </summary>
    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        static RenderSettings() { EngineLoop.ResetHooks += () => fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
        static GraphicsSettings() { EngineLoop.ResetHooks += () => renderPipelineAsset = null; }
    }
}
