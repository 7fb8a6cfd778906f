/*
 * Objects the player can interact with report touch and pre-interaction feedback, an icon and
 * whether interaction is currently allowed, then handle Interact with the player. None is an alias
 * of DoNothing, so both equal 0.
 */
using UnityEngine;

public enum IInteractFeedbackStyle
{
    DoNothing,
    SitDown,
    TurnBack,
    None = DoNothing,
}

public interface IInteractableWithFeedback
{
    IInteractFeedbackStyle HowToInteractWith();
}

public interface IInteractable
{
    Transform transform { get; }

    void Interact(PlayerController player);

    void InteractAnimationCallback();

    void TouchedFeedback();

    void UntouchedFeedback();

    void PreInteractFeedback(float amountOfFeedback);

    Sprite GetInteractIcon();

    bool CanInteract();  

    event DelInteractableEvent OnDisabled;
}
