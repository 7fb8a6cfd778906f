// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image, Shadow/Outline and LayoutElement (values only, no rendering).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
        public virtual void SetNativeSize() { }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer r = canvasRenderer;
            if (r == null || !useRGB && !useAlpha) return;
            r.Fade(targetColor, duration, ignoreTimeScale, useAlpha, useRGB);
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            // Alpha goes into the renderer's color, and the renderer's RGB is kept. Unity fades
            // the renderer's separate alpha value instead.
            if (r != null) r.Fade(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        /// <summary>
        /// Unity's Text keeps Object.ToString, which gives the object's name and type, not the
        /// text.
        /// </summary>
        public override string ToString() { return m_Text; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return activeSprite; } set { m_OverrideSprite = value; } }
        private Sprite activeSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float pixelsPerUnit
        {
            get
            {
                Sprite s = activeSprite;
                Canvas c = canvas;
                return (s == null ? 100f : s.pixelsPerUnit) / (c == null ? 100f : c.referencePixelsPerUnit);
            }
        }

        public override void SetNativeSize()
        {
            Sprite s = activeSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }

    public class Outline : Shadow { }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f;

        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }
}
