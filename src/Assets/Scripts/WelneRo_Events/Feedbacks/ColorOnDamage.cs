/*
 * On every health change, tints each sprite with the heal or damage color and fades it back over
 * 0.5 s. It can also punch its scale and shake its position. All of these tweens sit in one
 * DOTween sequence starting at time 0.
 */
using UnityEngine;
using DG.Tweening;

public class ColorOnDamage : HealthContainerFeedback, HealthContainerFeedback.HealthContainerDamageFeedback
{
    public SpriteRenderer[] feedbacks;
    public Color damageColor = Color.red;
    public Color healColor = Color.green;

    public float punchScale = 0.1f;
    public float shakeStrength = 0.1f;

    Sequence _tweener;
    Color _oldColor;
    
    public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        // Completing the previous sequence snaps the sprites to its end values first, so _oldColor
        // is read from restored colors rather than a mid-fade tint.
        if (_tweener != null)
            _tweener.Complete();

        _tweener = DOTween.Sequence();

        // The sequence is tagged with the first sprite's transform as its DOTween id, which needs
        // at least one entry in feedbacks.
        _tweener.SetId(feedbacks[0].transform);

        for (int i = 0, max = feedbacks.Length; i < max; i++)
        {
            SpriteRenderer feedback = feedbacks[i];

            _oldColor = feedback.color;
            feedback.color = type == HealthEffectType.Heal ? healColor : damageColor;

            // The lambdas capture this iteration's feedback. _oldColor is passed by value here, so
            // each sprite fades to its own original color.
            _tweener.Insert(0, DOTween.To(() => feedback.color, (Color color) => { feedback.color = color; }, _oldColor, 0.5f ));

            if (punchScale > 0)
            {
                // The punch is relative to the sprite's current local scale.
                _tweener.Insert(0, feedback.transform.DOPunchScale(feedback.transform.localScale * punchScale, 0.1f, 10, 1));
            }

            if (shakeStrength > 0)
            {
                _tweener.Insert(0, feedback.transform.DOShakePosition(0.4f, new Vector3(shakeStrength * 6, shakeStrength * 6, 0), 100, 90, false));
            }
            
        }

        _tweener.Play();
    }
}
