// Stand-in for DOTween's AudioSource shortcut (DOTweenModuleAudio): fades the volume.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweeners.Float(target, () => target.volume, x => target.volume = x, Mathf.Clamp01(endValue), duration);
        }
    }
}
