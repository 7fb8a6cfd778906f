/*
 * Caches the CallEventOutside state behaviours of an Animator and looks them up by name or by ID.
 * GrabStateEvents fills the cached array, either from the Animator constructor or when called
 * directly, and every lookup reads that array. Until it has run, lookups return null or nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AnimatorEventsGetter
{
	protected CallEventOutside[] stateEvents;

	public AnimatorEventsGetter(){}

	public AnimatorEventsGetter(Animator anim)
    {
		GrabStateEvents(anim);
    }

    public bool GrabStateEvents(Animator animator)
    {
		stateEvents = animator.GetBehaviours<CallEventOutside>();

        return true;
    }

    public bool IsValid()
    {
        return stateEvents != null && stateEvents.Length > 0;
    }
	
	public int Length
	{
		get
		{
			if(stateEvents == null)
				return 0;
			return stateEvents.Length;
		}
	}

    /// <summary>
    /// When exactly one behaviour is cached it is returned whatever the id and name are. Otherwise
    /// a non-empty name wins over the id, so FindEventState(3, "Open") searches by "Open" only.
    /// </summary>
    public CallEventOutside FindEventState(int id, string name)
    {
        if (Length == 1)
            return GetFirstEventState();

        if (name != string.Empty)
            return FindEventState(name);

        return FindEventState(id);
    }

    public CallEventOutside FindEventState(string name)
    {
       if (stateEvents == null)
            return null;


        return stateEvents.FirstOrDefault(x => x.eventName == name);
    }

    public CallEventOutside FindEventState(int id)
    {
        if (stateEvents == null)
			return null;

        return stateEvents.FirstOrDefault(x => x.eventID == id);
    }

    public CallEventOutside GetFirstEventState()
    {
        if (stateEvents == null)
            return null;
        return stateEvents[0];
    }

    /// <summary>
    /// Unlike FindEventState, this yields every matching behaviour rather than only the first.
    /// </summary>
    public IEnumerable<CallEventOutside> FindEventsState(string name)
    {
        if (stateEvents == null)
            yield break;
        
		foreach (var evt in stateEvents)
        {
            if (evt.eventName == name)
                yield return evt;
        }
    }

    public IEnumerable<CallEventOutside> FindEventsState(int id)
    {
        if (stateEvents == null)
            yield break;

        foreach (var evt in stateEvents)
        {
            if (evt.eventID == id)
                yield return evt;
        }
    }
}
