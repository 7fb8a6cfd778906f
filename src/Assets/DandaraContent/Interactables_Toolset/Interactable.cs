/*
 * Base interactable that turns each interaction and feedback call from the IInteractable
 * interfaces into a matching UnityEvent. It reports its own disabling through OnDisabled so
 * holders can drop it. The interact icon falls back to the HUD's Check icon when none is assigned.
 */
using UnityEngine;
using UnityEngine.Events;

public class Interactable : MonoBehaviour, IInteractable, IInteractableWithFeedback
{
    #region Events

    public UnityEvent onInteract;
    public UnityEvent onInteractAnimationEnded;
    public UnityEvent onPreInteract;
    public UnityEvent onTouched;
    public UnityEvent onUntouched;


    /// <summary>
    /// Plain C# event raised with this component when it is disabled; unlike the UnityEvents above
    /// it is not set up in the inspector.
    /// </summary>
    public event DelInteractableEvent OnDisabled;

    #endregion

    #region Variables

    public Sprite interactIcon;
    public IInteractFeedbackStyle interactStyle;

    #endregion

    protected virtual void OnDisable()
    {
        if(OnDisabled != null)
            OnDisabled(this);
    }

    #region IInteractable implementation
    Transform IInteractable.transform
    {
        get { return transform; }
    }

    public virtual void Interact(PlayerController player)
    {
        this.onInteract.Invoke();
    }
    public virtual void InteractAnimationCallback()
    {
        this.onInteractAnimationEnded.Invoke();
    }
    /// <summary>
    /// amountOfFeedback is ignored here; an overriding subclass can use it.
    /// </summary>
    public virtual void PreInteractFeedback(float amountOfFeedback)
    {
        this.onPreInteract.Invoke();
    }
    public virtual void TouchedFeedback()
    {
        this.onTouched.Invoke();
    }
    public virtual void UntouchedFeedback()
    {
        this.onUntouched.Invoke();
    }

    #endregion

    #region IInteractable Interface
    public virtual Sprite GetInteractIcon()
    {
        if (this.interactIcon != null)
        {
            return this.interactIcon;
        }
        HUDManager instance = PersistentSingleton<HUDManager>.instance;
        if (instance != null)
        {
            return instance.GetInteractIcon(HUDManager.InteractIconID.Check);
        }
        return null;
    }

    /// <summary>
    /// Disabling the component is enough to make it report that it cannot be interacted with.
    /// </summary>
    public virtual bool CanInteract()
    {
        return enabled;
    }

    public virtual IInteractFeedbackStyle HowToInteractWith()
    {
        return this.interactStyle;
    }
    #endregion

}
