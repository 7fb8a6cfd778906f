/*
 * Drives an Animator and a sprite flip from a Walker's movement state. Each configured event names
 * an animator parameter and a Walker.Movement. In Awake each event becomes a delegate that sets
 * that parameter whenever the walker reports the matching state. OnEnable and OnDisable add and
 * remove these delegates, and the flip delegate, on the walker's OnWalkerStateUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Platformer;
using DG.Tweening;

public class WalkerFeedback : MonoBehaviour
{
	/* Event kinds */
	public enum EventKind { FLOAT, INT, BOOL, TRIGGER };

	/// <summary>
	/// Subclasses only choose which Animator setter to call; the state check and the hashing of ID
	/// live here.
	/// </summary>
	[Serializable]
	public abstract class WalkerFeedbackEvent
	{
		public Walker.Movement when;

		public string ID;
		protected int hash;


		private DelOnStateUpdated function;

		public abstract Action GetAnimatorFunction(Animator anim);

		public void SetFunction(Animator anim, Walker walker)
		{
			if(walker == null) return;

			// The setter closures read hash when they run, so it is set here, before OnEnable can
			// subscribe them.
			hash = Animator.StringToHash(ID);

			Action animatorFunc = this.GetAnimatorFunction(anim);

			this.function = delegate {
				if(walker.movingState == when) animatorFunc.Invoke();
			};
		}

		public DelOnStateUpdated GetFunction() { return function; }
	}

	[Serializable]
	public class TriggerFeedbackEvent : WalkerFeedbackEvent
	{
		public override Action GetAnimatorFunction(Animator anim)
		{
			return delegate { anim.SetTrigger(hash); };
		}
	}
	[Serializable]
	public class BoolFeedbackEvent : WalkerFeedbackEvent
	{
		public bool value;

		public override Action GetAnimatorFunction(Animator anim)
		{
			return delegate { anim.SetBool(hash, value); };
		}
	}
	[Serializable]
	public class IntFeedbackEvent : WalkerFeedbackEvent
	{
		public int value;

		public override Action GetAnimatorFunction(Animator anim)
		{
			return delegate { anim.SetInteger(hash, value); };
		}
	}
	[Serializable]
	public class FloatFeedbackEvent : WalkerFeedbackEvent
	{
		public float value;

		public override Action GetAnimatorFunction(Animator anim)
		{
			return delegate { anim.SetFloat(hash, value); };
		}
	}

	public Walker walker;
	public Animator animator;

	public Transform spriteToFlip;
	public bool invertFlipDirection = false;

	public IntFeedbackEvent[] intEvents;
	public FloatFeedbackEvent[] floatEvents;
	public TriggerFeedbackEvent[] triggerEvents;
	public BoolFeedbackEvent[] boolEvents;

	private List<WalkerFeedbackEvent> events;

	private DelOnStateUpdated flipFunc;

	private void Reset()
	{
		if(!walker)
			walker = GetComponent<Walker>();
	}

	private void Awake()
	{
		if(!walker)
			walker = GetComponent<Walker>();

		if(animator == null)
			animator = GetComponentInChildren<Animator>();

		InitializeList();

		// Without an animator SetFunction is never called and GetFunction returns null. Adding or
		// removing a null delegate leaves the event unchanged, so OnEnable and OnDisable still
		// work.
		if(animator != null)
		{
			for(int i = 0, max = events.Count; i < max; i++)
				events[i].SetFunction(animator, walker);
		}

		// Built once here, so later changes to invertFlipDirection do not reach the subscribed
		// delegate.
		this.flipFunc = FlipFunction(walker);
	}

	private void InitializeList()
	{
		// The list order, int then float then trigger then bool, is the order in which the
		// delegates are added and run when several match one state.
		events = new List<WalkerFeedbackEvent>(intEvents.Length + floatEvents.Length + triggerEvents.Length + boolEvents.Length);
		events.AddRange(intEvents);
		events.AddRange(floatEvents);
		events.AddRange(triggerEvents);
		events.AddRange(boolEvents);
	}

	private void OnEnable()
	{
		if(!walker) return;

		for(int i = 0, max = events.Count; i < max; i++)
		{
			var ev = events[i];

			walker.OnWalkerStateUpdated += ev.GetFunction();
		}

		if(spriteToFlip != null)
			walker.OnWalkerStateUpdated += flipFunc;
	}

	private void OnDisable()
	{
		if(!walker) return;

		for(int i = 0, max = events.Count; i < max; i++)
		{
			var ev = events[i];

			walker.OnWalkerStateUpdated -= ev.GetFunction();
		}

		if(spriteToFlip != null)
			walker.OnWalkerStateUpdated -= flipFunc;
	}

	private DelOnStateUpdated FlipFunction(Walker walker)
	{
		// By default LEFT sets scale (-1,1,1) and RIGHT sets (1,1,1); inverting swaps them. The
		// whole scale is replaced, so any y or z scale on spriteToFlip becomes 1.
		Vector3 left  = new Vector3(-1f, 1f, 1f);
		if(invertFlipDirection) left.x *= -1f;

		Vector3 right = left;
		right.x *= -1f;

		return delegate
		{
			// Completes running tweens on the transform first so none can overwrite the scale set
			// below.
			spriteToFlip.DOComplete();

			if (walker.movingState == Walker.Movement.LEFT)
			{
				spriteToFlip.localScale = left;
			}
			else if (walker.movingState == Walker.Movement.RIGHT)
			{
				spriteToFlip.localScale = right;
			}
		};
	}

	[Button]
	public void FlipLikeWalker()
	{
		// Editor button. It builds a fresh delegate from the Walker on this GameObject, so it uses
		// the current invertFlipDirection.
		FlipFunction(GetComponent<Walker>()).Invoke();
	}

	[Button]
	public void Flip()
	{
		// Mirrors whatever the current x scale is, regardless of the walker's state.
		spriteToFlip.DOComplete();

		var scale  = spriteToFlip.localScale;
		scale.x   *= -1;
		spriteToFlip.localScale = scale;
	}
}
