// Stand-in for UnityEngine's art assets the UI shows: Texture, Texture2D, Sprite and Font (sizes and names, no pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
        private int _width, _height;

        protected Texture() { }
        internal Texture(int width, int height) { _width = width; _height = height; }

        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { name = ""; }
    }

    public sealed class Sprite : Object
    {
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit = 100f;
        private Texture2D _texture;

        // Stand-in only: a blank sprite (a placeholder for art), to be named by the scene builder.
        public Sprite() { name = ""; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                name = texture == null ? "" : texture.name,
                _texture = texture,
                _rect = rect,
                _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit
            };
        }

        public Rect rect { get { return _rect; } }
        public Texture2D texture { get { return _texture; } }
        public Vector2 pivot { get { return _pivot; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }
        /// <summary>
        /// The border is always zero here; Unity returns the sprite's nine-slice border.
        /// </summary>
        public Vector4 border { get { return Vector4.zero; } }
        public Bounds bounds
        {
            get
            {
                Vector2 size = _rect.size / _pixelsPerUnit;
                Vector2 centre = (_rect.size * 0.5f - _pivot) / _pixelsPerUnit;
                return new Bounds(centre, size);
            }
        }
    }

    public sealed class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }

        public int fontSize { get; set; }
    }
}
