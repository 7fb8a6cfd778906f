/*
 * Base for components that fire a serialized UnityEvent when a subclass calls InvokeEvent from a
 * Unity callback. Each call first checks story gating and the extra requirements. It then unlocks
 * eventToUnlock in the story manager, raises OnEventInvoked, and finally runs the UnityEvent's
 * listeners. In the editor, gizmo lines link this object to each other GameObject targeted by a
 * persistent listener.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public abstract class GeneralUnityEvent : MonoBehaviour, IEvent
{

    /// <summary>
    /// Unlocked on each successful invocation; with dontInvokeWhenUnlocked it also makes the event
    /// fire only until it is unlocked.
    /// </summary>
    public StoryEvent eventToUnlock;
    public bool dontInvokeWhenUnlocked;
    public StoryEvent eventThatBlocks;

    [SerializeField]
    private UnityEvent theEvent;

    [SerializeField]
    public ExtraRequirements extraRequirements;

    public event DelIEventCalled OnEventInvoked;

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Listeners targeting components fail the GameObject cast and get no line, nor do
        // listeners on this same object.
        for (int i = 0, j = theEvent.GetPersistentEventCount(); i < j; i++)
        {
            object target = theEvent.GetPersistentTarget(i);
            GameObject go = target as GameObject;
            if (go == null)
            {
                continue;
            }
            else if (go == gameObject)
            {
                continue;
            }
            Gizmos.DrawLine(transform.position, go.transform.position);
        }
    }

    [Button]
    public virtual void InvokeEvent()
    {
        if (!CanInvokeEvent() || !extraRequirements.CanInvokeEvent())
        {
            return;
        }

        // Unlocking comes before the listeners run, so they already see the story event as
        // unlocked.
        if (eventToUnlock != StoryEvent.None && PersistentSingleton<StoryManager>.instance != null)
        {
            PersistentSingleton<StoryManager>.instance.UnlockEvent(eventToUnlock);
        }

        if (OnEventInvoked != null)
        {
            OnEventInvoked();
        }
        theEvent.Invoke();
    }

    public virtual bool CanInvokeEvent()
    {
        if (PersistentSingleton<StoryManager>.instance == null)
        {
            return true;
        }
        // Blocks when eventThatBlocks is unlocked, or when dontInvokeWhenUnlocked is set and
        // eventToUnlock is already unlocked; for example a door set to unlock its own event opens
        // only once. With no story manager every check passes.
        return (eventThatBlocks == StoryEvent.None || PersistentSingleton<StoryManager>.instance.GetEvent(eventThatBlocks) == false) &&
                (dontInvokeWhenUnlocked == false || (eventToUnlock == StoryEvent.None || PersistentSingleton<StoryManager>.instance.GetEvent(eventToUnlock) == false));
    }

    private bool HasEvent(StoryEvent story)
    {
        // None always counts as not reached, without asking the story manager.
        if (story == StoryEvent.None)
        {
            return false;
        }
        return PersistentSingleton<StoryManager>.instance.GetEvent(story);
    }

    public void AddListenerToEvent(UnityAction call)
    {
        theEvent.AddListener(call);
    }

    public void RemoveListenerToEvent(UnityAction call)
    {
        theEvent.RemoveListener(call);
    }

    [Serializable]
    public class ExtraRequirements
    {
        [SerializeField]
        private PlaythroughOnlySaver playOnlySaver;

        public bool CanInvokeEvent()
        {
            // No saver means no extra requirement; a saver without a saved ID blocks the
            // invocation.
            if (playOnlySaver != null && playOnlySaver.HasSavedID() == false)
            {
                return false;
            }

            return true;
        }
    }
}
