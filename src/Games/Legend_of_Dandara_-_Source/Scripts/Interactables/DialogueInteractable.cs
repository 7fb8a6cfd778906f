/*
 * Makes an object with a DialogueController interactable: interacting plays its dialogue, and
 * moving away from it finishes the dialogue. The icon is taken from the HUD by iconID. Touch and
 * animation callbacks do nothing.
 */
using UnityEngine;
using DialogueSystem;

[RequireComponent(typeof(DialogueController))]
public class DialogueInteractable : MonoBehaviour, IInteractable
{
    public HUDManager.InteractIconID iconID = HUDManager.InteractIconID.Talk;
    private DialogueController _control;

    public event DelInteractableEvent OnDisabled;

    Transform IInteractable.transform
    {
        get
        {
            return transform;
        }
    }

    public void Interact(PlayerController player)
    {
        _control.Play();
    }

    public void InteractAnimationCallback()
    { }

    public void PreInteractFeedback(float amountOfFeedback)
    { }

    public void TouchedFeedback()
    { }

    public void UntouchedFeedback()
    {
        _control.Finish();
    }

    void Start()
    {
        // _control is set in Start, so Interact or UntouchedFeedback before Start would hit a null
        // reference.
        _control = GetComponent<DialogueController>();
    }

    public Sprite GetInteractIcon()
    {
        HUDManager hud = PersistentSingleton<HUDManager>.instance;
        if (hud != null)
        {
            return hud.GetInteractIcon(iconID);
        }

        return null;
    }

    public bool CanInteract()
    {
        return true;
    }

    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }
}
