// Stand-in for DOTween's UI shortcuts (DOTweenModuleUI): Graphic/Image/Text colour and fade, Image fill, CanvasGroup fade.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweeners.Col(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweeners.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweeners.Float(target, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweeners.Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }
    }
}
