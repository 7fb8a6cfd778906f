/*
 * Each Tween call first puts the transform back to the scale it had on the first call, so repeated
 * punches never stack. The punch then plays only when the duration and the punch vector are both
 * non-zero.
 */
using System;
using UnityEngine;
using DG.Tweening;

// The punch-scale tween an interactable plays on a transform when it's interacted with (ChestInteractable's tweenInfo).
[Serializable]
public class PunchFeedbackInspector
{
    public Vector3 tweenPunch = new Vector3(0.2f, 0.2f, 0f);
    public float tweenDuration = 0.25f;
    public Ease tweenEase = Ease.OutElastic;
    public int tweenVibrato = 10;
    public float tweenElasticity = 1f;

    /// <summary>
    /// -Vector3.one marks that no starting scale has been stored yet.
    /// </summary>
    private Vector3 _initialValue = -Vector3.one;

    public void Tween(Transform t)
    {
        if (_initialValue == -Vector3.one)
        {
            _initialValue = t.localScale;
        }
        t.localScale = _initialValue;

        if (tweenDuration > 0 && tweenPunch.sqrMagnitude > 0f)
        {
            t.DOPunchScale(tweenPunch, tweenDuration, tweenVibrato, tweenElasticity).SetEase(tweenEase);
        }
    }
}
