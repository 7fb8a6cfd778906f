// Stand-in for DOTween's renderer and camera shortcuts (SpriteRenderer colour/fade/blendable colour, Material colour, Camera orthographic size).
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Tweeners.Col(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweeners.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Tweeners.BlendableColor(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return Tweeners.Col(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Tweeners.Float(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);
        }
    }
}
