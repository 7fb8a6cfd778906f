/*
 * Holds inspector-editable lists of animator parameter settings for triggers, bools, ints and
 * floats, and applies them to an Animator one by index or all at once. Awake hashes every
 * parameter name so later calls use the hash. Callers such as enable hooks pick entries by their
 * array index.
 */
using UnityEngine;

public class AnimatorParameterOnInspector :  MonoBehaviour
{
	public Animator animator;

	#region Events
	/// <summary>
	/// Base for one parameter setting. SetHash must run before SetValue, since SetValue passes the
	/// stored hash rather than the name.
	/// </summary>
	[System.Serializable]
	public abstract class FeedbackEvent
	{
		public string parameterName;
		protected int hash;
		
		public void SetHash()
		{
			hash = Animator.StringToHash(parameterName);
		}

		public abstract void SetValue(Animator anim);
	}

	[System.Serializable]
	public class TriggerFeedbackEvent : FeedbackEvent
	{
		public override void SetValue(Animator anim)
		{
			anim.SetTrigger(hash);
		} 
	}

	[System.Serializable]
	public class BoolFeedbackEvent : FeedbackEvent
	{
		public bool value;

		public override void SetValue(Animator anim)
		{
			anim.SetBool(hash, value);
		}
	}

	[System.Serializable]
	public class IntFeedbackEvent : FeedbackEvent
	{
		public int value;

		public override void SetValue(Animator anim)
		{
			anim.SetInteger(hash, value);
		}
	}

	[System.Serializable]
	public class FloatFeedbackEvent : FeedbackEvent
	{
		public float value;

		public override void SetValue(Animator anim)
		{
			anim.SetFloat(hash, value);
		}
	}
	#endregion

	#region Methods
	public IntFeedbackEvent[] intEvents;
	public FloatFeedbackEvent[] floatEvents;
	public TriggerFeedbackEvent[] triggerEvents;
	public BoolFeedbackEvent[] boolEvents;

	/// <summary>
	/// Falls back to an Animator on this object when none is assigned, then hashes each event's
	/// name.
	/// </summary>
	protected virtual void Awake()
	{
		if(animator == null)
			animator = GetComponent<Animator>();

		foreach (var feedbackEvent in intEvents)
		{
			feedbackEvent.SetHash();
		}
		
		foreach (var feedbackEvent in floatEvents)
		{
			feedbackEvent.SetHash();
		}
		
		foreach (var feedbackEvent in triggerEvents)
		{
			feedbackEvent.SetHash();
		}
		
		foreach (var feedbackEvent in boolEvents)
		{
			feedbackEvent.SetHash();
		}
	}

	/// <summary>
	/// Indexes outside the array are ignored, as is a missing animator. Subclasses call this and
	/// then apply the same entry elsewhere.
	/// </summary>
	protected virtual void ExecuteEvent(FeedbackEvent[] events, int which)
	{
		if(which >= events.Length || which < 0)
			return;

		if (animator != null)
		{
			events[which].SetValue(animator);
		}
	}

	protected virtual void ExecuteAllEvents(FeedbackEvent[] events)
	{
		if (animator != null)
		{
			foreach (var feedbackEvent in events)
			{
				feedbackEvent.SetValue(animator);
			}
		}
	}

	public void ExecuteIntEvent(int which)
	{
		ExecuteEvent(intEvents, which);
	}

	public void ExecuteBoolEvent(int which)
	{
		ExecuteEvent(boolEvents, which);
	}
	
	public void ExecuteTriggerEvent(int which)
	{
		ExecuteEvent(triggerEvents, which);
	}
	
	public void ExecuteFloatEvent(int which)
	{
		ExecuteEvent(floatEvents, which);
	}

	/// <summary>
	/// Runs every entry of each kind, ints first and floats last.
	/// </summary>
	[Button]
	public void ExecuteAll()
	{
		ExecuteAllEvents(intEvents);
		ExecuteAllEvents(boolEvents);
		ExecuteAllEvents(triggerEvents);
		ExecuteAllEvents(floatEvents);
	}

	#endregion
}
