// Stand-in for UnityEngine's Texture, Texture2D and Sprite (engine replaced; see README): placeholders with sizes only.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, these hold no pixels: textures keep only their size, and sprites their
    /// texture, rect and pivot.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }
}
