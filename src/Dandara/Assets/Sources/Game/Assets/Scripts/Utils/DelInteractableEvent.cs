// Raised by an IInteractable about itself (OnDisabled: it went away, so the player drops it from reach).
public delegate void DelInteractableEvent(IInteractable interactable);
