/*
 * Extends the parameter applier so every event also reaches extra Animators. These are either
 * listed by hand or, when useAllChildrenAnimators is set, replaced in Awake by all Animators under
 * that object.
 */
using UnityEngine;

public class AnimatorsParameterOnInspector : AnimatorParameterOnInspector
{
	[Header("Multiple")]
	public GameObject useAllChildrenAnimators;
	public Animator[] moreAnimators;

	protected override void Awake()
	{
		base.Awake();

		if (useAllChildrenAnimators != null)
		{
			moreAnimators = useAllChildrenAnimators.GetComponentsInChildren<Animator>();
		}
	}

	protected override void ExecuteEvent(FeedbackEvent[] events, int which)
	{
		base.ExecuteEvent(events, which);

		// Repeats the base index check, since the base returns silently on a bad index.
		if (moreAnimators != null && which >= 0 && which < events.Length)
		{
			foreach (Animator anim in moreAnimators)
			{
				events[which].SetValue(anim);
			}
		}
	}

	protected override void ExecuteAllEvents(FeedbackEvent[] events)
	{
		base.ExecuteAllEvents(events);
		
		if (moreAnimators != null)
		{
			foreach (var feedbackEvent in events)
			{
				foreach (Animator anim in moreAnimators)
				{
					feedbackEvent.SetValue(anim);
				}
			}
		}
	}

}
