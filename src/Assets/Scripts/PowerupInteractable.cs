/*
 * Scene object the player interacts with to unlock a powerup, identified by an ID built from the
 * scene name so that each placed instance can be recorded in the powerup separately. Start fetches
 * the Powerup from PowerupManager and sets the Animator's "On" bool, which is true while this ID
 * can still be unlocked. Interact plays tween and sound feedback, then asks PowerupManager to try
 * the unlock, either with a zoom onto a transform or through a custom show. The animator is
 * refreshed right away, when the custom show ends, or when the player's interact animation calls
 * back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Animator))]
public class PowerupInteractable : MonoBehaviour, IInteractable, IInteractableWithFeedback
{
	[Header("Animator should have 'On' boolean")]
	[SerializeField]
	private StoryEvent _storyEvent;

	[SerializeField]
	private string _uniqueSceneID;

	public bool putNameOnUniqueID;

	private Animator _animator;

	public Sprite interactIcon;

	public IInteractFeedbackStyle interactEmptyStyle;
	public IInteractFeedbackStyle interactStyle = IInteractFeedbackStyle.TurnBack;

	public Transform zoomInto;

	public bool animateWhenPlayerAnimationEnds = false;

	public DramaticZoomController customShow;

	public UnityEvent onCustomShowEnd;

	private Powerup _powerup;

	private string _fullName = string.Empty;

	public bool tweenIfUsed = true;

	public TweenFeedbackInspector tweenInfo = new TweenFeedbackInspector();

	public Transform transformToTween;

	public event DelInteractableEvent OnDisabled;

	/// <summary>
	/// The object counts as used when the powerup is maxed or already holds this object's ID,
	/// because CanUnlock(id) returns true only if both checks pass.
	/// </summary>
	protected virtual bool IsUsed()
	{
		return !_powerup.CanUnlock(GetUniqueID());
	}

	public void Interact(PlayerController player)
	{
		// The used state is read before the unlock attempt, so the feedback reflects the state
		// before this interaction.
		FeedbackInteract(IsUsed());
		WhatToHappenOnInteract(player);
	}

	protected virtual void WhatToHappenOnInteract(PlayerController player)
	{
		if(zoomInto == null)
		{
			zoomInto = transform;
		}
		if(customShow != null)
		{
			PersistentSingleton<PowerupManager>.instance.TryUnlockCustomShow(_powerup, GetUniqueID(), customShow, CustomShowFinished);
		}
		else
		{
			PersistentSingleton<PowerupManager>.instance.TryUnlock(_powerup, GetUniqueID(), zoomInto);
			// When animateWhenPlayerAnimationEnds is set, the animator update is left to
			// InteractAnimationCallback.
			if(!animateWhenPlayerAnimationEnds)
			{
				UpdateAnimator();
			}
		}
	}

	void CustomShowFinished()
	{
		onCustomShowEnd.Invoke();
		UpdateAnimator();
	}

	[Button]
	private void FeedbackInteract(bool used)
	{
		if(transformToTween == null)
		{
			transformToTween = transform;
		}
		// With tweenIfUsed true the punch always plays. With tweenIfUsed false it plays only when
		// the object is already used.
		if(tweenInfo != null && (tweenIfUsed || used))
		{
			tweenInfo.Tween(transformToTween);
		}
		if(!used)
		{
			if (sfxInfo != null && sfxInfo.sfxOnInteract != null)
			{
				sfxInfo.sfxOnInteract.PlaySound(transform);
			}
		}
		else
		{
			if (sfxInfo != null && sfxInfo.sfxOnInteractUsed != null)
			{
				sfxInfo.sfxOnInteractUsed.PlaySound(transform);
			}
		}
	}

	[System.Serializable]
	public class TweenFeedbackInspector
	{
		/// <summary>
		/// initialValue starts at -Vector3.one to mark that no scale has been captured yet. The
		/// first Tween records the real scale, and each later tween resets to it first, so repeated
		/// punches start from the same scale instead of from wherever an earlier punch left it.
		/// </summary>
		public Vector3 tweenPunch; public float tweenDuration = 0.25f; public Ease tweenEase = Ease.OutElastic; public int tweenVibrato = 10; public float tweenElasticity = 1f; Vector3 initialValue = -Vector3.one;
		public void Tween(Transform t)
		{
			if(initialValue == - Vector3.one)
			{
				initialValue = t.localScale;
			}
			t.localScale = initialValue;

			// The punch is skipped when the duration is zero or less, or when the punch vector is
			// zero.
			if (tweenDuration > 0 && tweenPunch.sqrMagnitude > 0f)
			{
				t.DOPunchScale(tweenPunch, tweenDuration, tweenVibrato, tweenElasticity).SetEase(tweenEase);
			}
		}
	}

	[System.Serializable]
	public class SoundsInspector
	{
		public SoundEffect sfxOnPreInteract = new SoundEffect();
		public SoundEffect sfxOnInteract = new SoundEffect();
		public SoundEffect sfxOnInteractUsed = new SoundEffect();
		public SoundEffect sfxOnTouch = new SoundEffect();
		public SoundEffect sfxOnUntouch = new SoundEffect();
		public SoundEffect sfxOnChangeAnimatorToTrue = new SoundEffect();
		public SoundEffect sfxOnChangeAnimatorToFalse = new SoundEffect();
	}

	public SoundsInspector sfxInfo = new SoundsInspector();

	public virtual void InteractAnimationCallback()
	{
		if(animateWhenPlayerAnimationEnds)
		{
			UpdateAnimator();
		}
	}

	public virtual Sprite GetInteractIcon()
	{
		if(interactIcon != null)
		{
			return interactIcon;
		}

		HUDManager h = PersistentSingleton<HUDManager>.instance;
		if(h != null)
		{
			return h.GetInteractIcon(HUDManager.InteractIconID.Check);
		}
		return null;
	}

	public void PreInteractFeedback(float amountOfFeedback)
	{
		if (sfxInfo != null && sfxInfo.sfxOnPreInteract != null)
		{
			sfxInfo.sfxOnPreInteract.PlaySound(transform);
		}
	}

	public void TouchedFeedback()
	{
		if (IsUsed()) return;
		if (sfxInfo != null && sfxInfo.sfxOnTouch != null)
		{
			sfxInfo.sfxOnTouch.PlaySound(transform);
		}
	}

	public void UntouchedFeedback()
	{
		if (IsUsed()) return;
		if (sfxInfo != null && sfxInfo.sfxOnUntouch != null)
		{
			sfxInfo.sfxOnUntouch.PlaySound(transform);
		}
	}

	private string GetUniqueID()
	{
		if(putNameOnUniqueID)
		{
			// The parts are joined with no separator: in scene "Town", an object "Chest" under a
			// root "Room", with ID "A", gives "TownRoomChestA".
			return SceneManager.GetActiveScene().name + GetFullName() + _uniqueSceneID;
		}
		return SceneManager.GetActiveScene().name + _uniqueSceneID;
	}

	private string GetFullName()
	{
		// The full name is cached after the first build. An object whose name path is empty is
		// rebuilt on every call.
		if(_fullName != string.Empty) return _fullName;
		_fullName = name;
		// The walk climbs through the parents and prepends each one's name, so the root comes
		// first.
		for(Transform t = transform.parent; t != null; t = t.parent)
		{
			_fullName = t.name + _fullName;
		}
		return _fullName;
	}

	protected virtual void OnDisable()
	{
		if(OnDisabled != null)
		{
			OnDisabled(this);
		}
	}

	private void Reset()
	{
		if(transformToTween==null)
		{
			transformToTween = transform;
		}
	}

	protected virtual void Start()
	{
		_powerup = PersistentSingleton<PowerupManager>.instance.GetPowerup(_storyEvent);
		_animator = GetComponent<Animator>();
		UpdateAnimator();
	}

	protected void UpdateAnimator()
	{
		bool current = _animator.GetBool("On");
		bool desired = !IsUsed();
		// Sounds play only when the bool actually changes, so repeated calls while the state is
		// unchanged are silent.
		if (current != desired)
		{
			if(desired)
			{
				sfxInfo.sfxOnChangeAnimatorToTrue.PlaySound(transform);
			}
			else
			{
				sfxInfo.sfxOnChangeAnimatorToFalse.PlaySound(transform);
			}
			_animator.SetBool("On", desired);
		}
	}

	public bool CanInteract()
	{
		return true;
	}

	public IInteractFeedbackStyle HowToInteractWith()
	{
		// The style is read from the animator's current bool, not from IsUsed, so it reflects the
		// state as of the last UpdateAnimator call.
		if(!_animator.GetBool("On"))
		{
			return interactEmptyStyle;
		}
		return interactStyle;
	}

	Transform IInteractable.transform
	{
		get { return transform; }
	}
}
