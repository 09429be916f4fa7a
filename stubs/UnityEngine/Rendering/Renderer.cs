// Stand-in for UnityEngine's Renderer, MeshRenderer and SkinnedMeshRenderer (engine replaced; see README): they hold materials; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        [System.NonSerialized] Material instance;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_SharedMaterial; set { m_SharedMaterial = value; instance = null; } }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null) return null;
                if (instance == null || !ReferenceEquals(instance, m_SharedMaterial))
                {
                    instance = new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" };
                    m_SharedMaterial = instance;
                }
                return instance;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
}
