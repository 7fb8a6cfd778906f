/*
 * Lays a menu's options out in a line along direction and animates them with one DOTween sequence
 * per open or close, killing any sequence still playing first. Opening unfolds the options like a
 * stack from the origin, closing folds them back one by one, and GetEverybodyOnPosition puts them
 * straight into their open slots.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class HUDSwipeSwitchableList : HUDSwipeSwitchable
{
	/// <summary>
	/// distanceAdd is the gap added after each option, and distanceOffset shifts every slot along
	/// direction before the first one is measured.
	/// </summary>
	public float distanceAdd;
	public float distanceOffset;
	
	[HeaderAttribute("Tween")]
	public float autoBeginTweenAt;
	public float eachTweenReturnDuration;
	DG.Tweening.Sequence tween;

	[HeaderAttribute("List")]
	public Vector2 direction = Vector2.up;
	public bool deactivateChildren = true;
	public float eachTweenDuration = 0.05f;
	public float delayBetweenTweens = 0.05f;

	protected override void Start() {
		base.Start();
		direction = direction.normalized;
	}

	public override void TurnOn ()
	{
		if (IsOn()) return;

		if (tween != null && tween.IsPlaying()) tween.Kill();
		if (swipeMenuOptions != null) {
			tween = DOTween.Sequence();
			var lastTweenLocalPosition = Vector2.zero;
			var firstLocalPosition = Vector2.zero;

			if (distanceOffset != 0) {
				firstLocalPosition = direction.normalized * distanceOffset;
			}

			// Slots are measured from the last option, and each step adds that option's size
			// projected on direction plus distanceAdd. With direction up, options 40 high,
			// distanceAdd 10 and no offset, the last option stops at (0,50), the one before it at
			// (0,100), and so on, so option 0 travels farthest.
			for (int j = swipeMenuOptions.Length - 1, imax = swipeMenuOptions.Length; j >= 0; j--) {
				var option = swipeMenuOptions[j];
				var project = Vector3.Project(option.rect.size, direction);
				if (Vector3.Dot(project, direction) < 1f) {
					project = -project;
				}
				firstLocalPosition += (Vector2) project + direction * distanceAdd;

				// A hidden option reappears through a callback placed at this point in the
				// sequence.
				if (deactivateChildren) {
					option.gameObject.SetActive(false);
					tween.AppendCallback(() => {
						option.gameObject.SetActive(true);
					});
				}
				
				// Options j down to 0 move together to the new slot, starting when everything
				// appended so far ends; option j then stays there while the others continue in
				// later steps.
				var insertDuration = tween.Duration(true);
				for (int i = j; i >= 0; i--) {
					var r = swipeMenuOptions[i];
					r.localPosition = lastTweenLocalPosition;
					if (autoBeginTweenAt != 0) {
						r.localPosition = (Vector3) firstLocalPosition * autoBeginTweenAt + r.localPosition * (1 - autoBeginTweenAt);
					}
					
					tween.Insert(insertDuration, 
						r.DOLocalMove(firstLocalPosition, eachTweenDuration)
						.SetEase(Ease.OutQuad)
					);
				}
				tween.AppendInterval(delayBetweenTweens);
				lastTweenLocalPosition = firstLocalPosition;
			}
		}
		
		base.TurnOn();
	}

	public override void TurnOff ()
	{
		if (tween != null && tween.IsPlaying()) tween.Kill();
		tween = DOTween.Sequence();
		if (swipeMenuOptions != null) {
			var nextPosition = Vector2.zero;

			for (int i = 0, imax = swipeMenuOptions.Length; i < imax; i++) {
				var option = swipeMenuOptions[i];
				// Inactive options are skipped; each remaining option slides, one after another,
				// to the next option's position read while the sequence is built, and the last
				// option slides to the origin.
				if (!option.gameObject.activeSelf) continue;

				if (i == imax - 1) {
					nextPosition = Vector2.zero;
				} else {
					nextPosition = swipeMenuOptions[i+1].localPosition;
				}

				tween.Append(option.DOLocalMove(nextPosition, eachTweenReturnDuration));
				if (deactivateChildren) {
					tween.AppendCallback(() => {
						option.gameObject.SetActive(false);
					});
				}
				tween.AppendInterval(delayBetweenTweens);
			}
		}

		base.TurnOff();
	}

	[Button]
	public void GetEverybodyOnPosition() {
		GetSwipeMenuOptions();
		var nextPosition = Vector2.zero;
		if (distanceOffset != 0) {
			nextPosition = direction.normalized * distanceOffset;
		}

		for (int i = swipeMenuOptions.Length - 1, imax = swipeMenuOptions.Length; i >= 0; i--) {
			var option = swipeMenuOptions[i];
			var project = Vector3.Project(option.rect.size, direction);
			if (Vector3.Dot(project, direction) < 1f) {
				project = -project;
			}
			nextPosition += (Vector2) project + direction * distanceAdd;
			option.localPosition = nextPosition;
		}
	}
}
