/*
 * Fans a menu's options across an arc around a pointing direction and animates them between a
 * closed and an open radius with a DOTween sequence; it also runs in edit mode. Opening moves the
 * options out one after another in index order from their closed positions, and closing pulls them
 * back in reverse order. SetInteractable also greys or ungreys each IGreyable collected in Awake.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

[ExecuteInEditMode]
public class HUDSwipeSwitchableMenu : HUDSwipeSwitchable
{
	[HeaderAttribute("Menu options")]
	public bool positionStuffOnEditor;
	public bool deactivateChildren = true;

	[SpaceAttribute]
	public float direction = 45f;
	public float angle = 45f;
	public float radiusOn = 2f;
	public float radiusOff;

	/// <summary>
	/// Cached direction and its unit vector; GetDirectionVector rebuilds them only when direction
	/// changes, for example from the inspector.
	/// </summary>
	private float _oldDirection;
	private Vector3 _directionVector;

	[HeaderAttribute("Menu options animation")]
	public float eachTweenDuration = 0.05f;
	public float delayBetweenTweens = 0.02f;
	public Ease tweenEase = Ease.OutCubic;
	Sequence tweenSequence;

	protected IGreyable[] grayables;

	protected override void Awake() {
		base.Awake();
		grayables = GetComponentsInChildren<IGreyable>();
	}

	private void OnDestroy () {
	}

	protected override void Start() {
		_oldDirection = (direction);
		float val = Mathf.Deg2Rad * direction;
		_directionVector = new Vector3(Mathf.Cos(val), Mathf.Sin(val), 0);
		base.Start();
	}

	public override void OnEnable ()
	{
		base.OnEnable();
	}
	public override void OnDisable ()
	{
		base.OnDisable();
	}

	public override void SetInteractable (bool set)
	{
		base.SetInteractable(set);
		foreach (var greyable in grayables) {
			greyable.SetGrayed(!set);
		}
	}

	public Vector3 GetDirectionVector (bool useMaxRadius) {
		var _radius = useMaxRadius ? radiusOn : radiusOff;

		// A zero radius returns the origin, so the default radiusOff of 0 makes the closed
		// position the menu's centre.
		if (_radius == 0) {
			return Vector3.zero;
		}

		if (_oldDirection == direction) {
			return _directionVector * _radius;
		} 
		
		_oldDirection = direction;
		float val = Mathf.Deg2Rad * direction;
		_directionVector = new Vector3(Mathf.Cos(val), Mathf.Sin(val), 0);

		return _directionVector * _radius;
	}

	public Vector3 GetOptionPosition (int optionIndex, bool on) {
		int optionCount = swipeMenuOptions.Length;
		var radius = GetDirectionVector(on);

		if (optionCount == 1) {
			return radius;
		}

		if (radius == Vector3.zero) {
			return radius;
		}

		// Options are spread evenly over the arc: with three options and angle 45, indices 0, 1
		// and 2 get -45, 0 and 45 degrees around direction. A single option returns early along
		// direction, which also avoids dividing by zero.
		float num = ((float)optionIndex / (float)(optionCount - 1));

		return Quaternion.Euler(0, 0, Mathf.LerpAngle(-angle, angle, num)) * GetDirectionVector(on);
	}

	public override void TurnOn ()
	{
		if (player != null && onlyUsableOnPlayerUnlocked && player.IsLocked()) {
			return;
		}

		if (IsOn()) return;

		if (tweenSequence != null && tweenSequence.IsPlaying()) tweenSequence.Kill();
		tweenSequence = DOTween.Sequence();
		if (swipeMenuOptions != null) {
			for (int i = 0, imax = swipeMenuOptions.Length; i < imax; i++) {
				var option = swipeMenuOptions[i];

				// Each option is first placed at its closed position, and its move outward is
				// appended after the previous option's move and delay.
				option.localPosition = GetOptionPosition(i, false);
				if (deactivateChildren) {
					option.gameObject.SetActive(false);
					tweenSequence.AppendCallback(() => {
						option.gameObject.SetActive(true);
					});
				}
				tweenSequence.Append(option.DOLocalMove(GetOptionPosition(i, true), eachTweenDuration));
				tweenSequence.AppendInterval(delayBetweenTweens);
			}
		}
		base.TurnOn();
	}
	public override void TurnOff ()
	{
		if (tweenSequence != null && tweenSequence.IsPlaying()) tweenSequence.Kill();
		tweenSequence = DOTween.Sequence();
		if (swipeMenuOptions != null) {
			int lastIndex = swipeMenuOptions.Length - 1;
			int lastValue = swipeMenuOptions.Length;
			// Closing walks from the last option to the first, each move appended after the
			// previous one.
			for (int i = lastIndex, imax = lastValue; i >= 0; i--) {
				var option = swipeMenuOptions[i];

				tweenSequence.Append(option.DOLocalMove(GetOptionPosition(i, false), eachTweenDuration));
				if (deactivateChildren) {
					tweenSequence.AppendCallback(() => {
						option.gameObject.SetActive(false);
					});
				}
				tweenSequence.AppendInterval(delayBetweenTweens);
			}
		}
		base.TurnOff();
	}
}
