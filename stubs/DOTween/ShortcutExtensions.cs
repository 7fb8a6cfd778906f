// Stand-in for DOTween's ShortcutExtensions on Transform and Component (move, rotate, scale, punch, shake, complete, kill).
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweeners.Vec3(target, () => target.position, x => target.position = x, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweeners.Vec3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweeners.Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweeners.Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            return Tweeners.Offsets(target, duration, Tweeners.PunchPoints(punch, duration, vibrato, elasticity),
                () => start = target.localScale, o => target.localScale = start + o);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            return Tweeners.Offsets(target, duration, Tweeners.ShakePoints(strength, duration, vibrato, randomness, fadeOut),
                () => start = target.localPosition, o => target.localPosition = Snap(start + o, snapping));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return DOShakeRotation(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            return Tweeners.Offsets(target, duration, Tweeners.ShakePoints(strength, duration, vibrato, randomness, fadeOut),
                () => start = target.localRotation, o => target.localRotation = start * Quaternion.Euler(o));
        }

        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}
