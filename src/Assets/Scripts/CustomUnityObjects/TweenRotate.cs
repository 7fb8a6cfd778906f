/*
 * Rotates this transform about z with DOTween. A Rotate that arrives while a rotation is playing
 * is either applied at once by completing the current tween, or queued until the buffer point.
 * Shakes use DOShakeRotation and never start while a rotation or another shake is playing.
 */
using UnityEngine;
using DG.Tweening;

public class TweenRotate : MonoBehaviour
{
	public float ammountToRotate;

	public float duration;

	public Ease ease;

	public float elasticAmplitude = 1.70158f;
	public float elasticPeriod;
	public bool useCurve;
	public AnimationCurve curveEase;

	/// <summary>
	/// Fraction of duration before which a new Rotate is queued rather than forcing completion; 0
	/// disables queuing.
	/// </summary>
	[Range(0, 1)]
	public float belowElapsedPercentageToBuffer;

	public float safetyAngle = 0.5f;

	[System.Serializable]
	public class ShakeData
	{
		public float bumpStrength;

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
	}
	public ShakeData shake;
	public bool rememberOneExtraCommand = true;

	TweenCallback onBufferCall;
	Tweener _tweenRotate;
	Tween _tweenBufferCall;

	public void Rotate(float amountToRotate)
	{
		// Past the threshold the running tween is completed, and its OnComplete snaps the
		// rotation, before the new one starts. Before the threshold, the request is queued onto
		// onBufferCall, and each further call adds another handler.
		if (IsRotating() && rememberOneExtraCommand)
		{
			if (_tweenRotate.ElapsedPercentage(false) > belowElapsedPercentageToBuffer)
			{
				_tweenRotate.Complete();
			}
			else
			{
				onBufferCall += () => Rotate(amountToRotate);
				return;
			}
		}

		if (IsBumping())
		{
			StopBump();
		}
		// Starting a rotation clears any queued requests.
		onBufferCall = null;

		// The tween stops safetyAngle short, e.g. 90 with 0.5 rotates 89.5, and OnComplete then
		// snaps to the start rotation times the exact 90 so errors don't accumulate.
		_tweenRotate = transform.DOLocalRotate(new Vector3(0, 0, amountToRotate - safetyAngle * Mathf.Sign(amountToRotate)),
													duration, RotateMode.WorldAxisAdd);
		// to save progress from its first bump, we need a callback to set the current local rotation to the final rotation
		if (belowElapsedPercentageToBuffer > 0)
		{
			// The final true makes the delay ignore Unity's timeScale.
			_tweenBufferCall = DOVirtual.DelayedCall(belowElapsedPercentageToBuffer * duration, BufferCall, true);
		}
		Quaternion localRotationNow = transform.localRotation;
		_tweenRotate.OnComplete(() => transform.localRotation = localRotationNow * Quaternion.Euler(0, 0, amountToRotate));
		if (useCurve)
			_tweenRotate.SetEase(curveEase);
		else
			_tweenRotate.SetEase(ease, elasticAmplitude, elasticPeriod);
	}

	void BufferCall()
	{
		if (onBufferCall != null)
			onBufferCall();
	}

	[Button]
	public void Rotate()
	{
		Rotate(ammountToRotate);
	}

	[Button]
	public void ReverseRotate()
	{
		Rotate(-ammountToRotate);
	}

	Tweener _tweenShake;
	public void Shake(float amountToShake)
	{
		if (IsBumping() || IsRotating())
			return;

		_tweenShake = transform.DOShakeRotation(shake.duration, new Vector3(0, 0, amountToShake), shake.vibrato, shake.randomness);
		if (shake.useCurve)
			_tweenShake.SetEase(shake.curveEase);
		else
			_tweenShake.SetEase(shake.ease, shake.elasticAmplitude, shake.elasticPeriod);
	}

	public void StopBump()
	{
		_tweenShake.Complete();
	}

	bool IsRotating()
	{
		return _tweenRotate != null && _tweenRotate.IsPlaying();
	}

	bool IsBumping()
	{
		return _tweenShake != null && _tweenShake.IsPlaying();
	}

	[Button]
	public void Shake()
	{
		Shake(shake.bumpStrength);
	}
}
