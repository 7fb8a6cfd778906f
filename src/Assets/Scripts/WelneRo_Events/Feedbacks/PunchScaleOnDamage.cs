/*
 * On every health change, punches the scale of each listed transform together in one DOTween
 * sequence. A running sequence is completed first, so scales return to rest before the next punch.
 */
using UnityEngine;
using DG.Tweening;
public class PunchScaleOnDamage : HealthContainerFeedback, HealthContainerFeedback.HealthContainerDamageFeedback
{
    public Transform[] feedbacks;

    public float punchScale = 0.1f;

    Sequence _tweener;
    Color _oldColor;

    public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        if (_tweener != null)
            _tweener.Complete();

        _tweener = DOTween.Sequence();

        for (int i = 0, max = feedbacks.Length; i < max; i++)
        {
            Transform feedback = feedbacks[i];

            // The punch vector is punchScale on every axis, not scaled by the transform's current
            // size.
            _tweener.Insert(0, feedback.transform.DOPunchScale(Vector3.one * punchScale, 0.1f, 10, 1));
            
        }

        _tweener.Play();
    }
}
