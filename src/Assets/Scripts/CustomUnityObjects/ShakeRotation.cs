/*
 * Shakes this object's rotation about the Z axis with a DOTween shake. The ease comes from either
 * a curve or a preset ease.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeRotation : MonoBehaviour
{
	public float bump;

	public float duration;
	public int vibrato = 10;
	public float randomness = 90;

	[Space]
	public Ease ease = DG.Tweening.Ease.Linear;

	public float elasticAmplitude = 1.70158f;
	public float elasticPeriod;

	[Space]
	public bool useCurve;

	public AnimationCurve curveEase;

	Tweener _tween;
	public bool rememberOneExtraCommand = true;

	public void Bump(float ammountToRotate)
	{
		// A bump that arrives while a shake is playing is dropped, or queued for when the current
		// tween completes. OnComplete keeps one callback, so only the latest queued amount runs.
		if (_tween != null && _tween.IsPlaying())
		{
			if (rememberOneExtraCommand)
				_tween.OnComplete(() => Bump(ammountToRotate));
			return;
		}

		_tween = transform.DOShakeRotation(duration, new Vector3(0, 0, ammountToRotate), vibrato, randomness);
		if (useCurve)
			_tween.SetEase(curveEase);
		else
			_tween.SetEase(ease, elasticAmplitude, elasticPeriod);
	}

	[Button()]
	public void Shake()
	{
		Bump(bump);
	}
}
