// Stand-in for DOTween's Rigidbody2D shortcuts (DOTweenModulePhysics2D): moves and turns the body through MovePosition/MoveRotation.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweeners.Vec2(target, () => target.position, target.MovePosition, endValue, duration, snapping);
        }

        public static Tweener DORotate(this Rigidbody2D target, float endValue, float duration)
        {
            return Tweeners.Float(target, () => target.rotation, target.MoveRotation, endValue, duration);
        }
    }
}
