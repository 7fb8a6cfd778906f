/*
 * Shows an interaction icon that is either a fixed arrow sprite or the input manager's glyph for
 * the configured action, and can switch to the current interactable's own icon. Awake subscribes
 * to input-mode and controller-map events, which OnDestroy removes; each event recomputes the
 * button image and calls ChangeIcon. CallForChange triggers ChangeIcon only after enough calls,
 * and movement calls drive an animator bool.
 */
using UnityEngine;
using Rewired;
using Dandara.Input;

public class DandaraInteractFeedback : MonoBehaviour {
    private Sprite _interactButtonImage;
    public SpriteRenderer icon;
    public Sprite arrow;
    public Animator iconAnimator;
    public AlignWithCamera whileShowingRotateableIcon;

    private int interactingBoolHash;
    public string interactingBoolParam = "Interacting";

    [ActionIdProperty(typeof(RewiredConsts.Action))]
    public int action;

    [SerializeField, ReadOnly]
    private IInteractable currentInteractable;
    private PlayerController playerController;

    public int callsToChangeIcon = 0;
    private int count = 0;

    private void Awake() {
        interactingBoolHash = Animator.StringToHash(interactingBoolParam);
        playerController = GetComponentInParent<PlayerController>();
        _interactButtonImage = arrow;
        // Without the manager at Awake, the arrow stays as the button image and no events are
        // subscribed.
        if(PersistentSingleton<InputModeManager>.instance) {
            PersistentSingleton<InputModeManager>.instance.OnChangeInputMode += OnChangeInputMode;
            PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap += OnChangeControllerMap;
            ChangeArrowImage();
        }
    }

    private void OnDestroy() {
        if(PersistentSingleton<InputModeManager>.instance) {
            PersistentSingleton<InputModeManager>.instance.OnChangeInputMode -= OnChangeInputMode;
            PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap -= OnChangeControllerMap;
        }
    }

    private void OnChangeInputMode(InputModeManager.InputMode mode) {
        ChangeArrowImage();
    }

    private void OnChangeControllerMap() {
        ChangeArrowImage();
    }

    /// <summary>
    /// The arrow is used when no manager exists, or when the mode is neither None nor
    /// MouseAndKeyboard.
    /// </summary>
    private bool IsUsingArrow() {
        if(!PersistentSingleton<InputModeManager>.instance)
            return true;
        return PersistentSingleton<InputModeManager>.instance.Mode != InputModeManager.InputMode.None && PersistentSingleton<InputModeManager>.instance.Mode != InputModeManager.InputMode.MouseAndKeyboard;
    }

    private void ChangeArrowImage() {
        if(IsUsingArrow()) {
            _interactButtonImage = arrow;
        } else {
            // Reached only when the manager exists, since IsUsingArrow returns true otherwise.
            _interactButtonImage = PersistentSingleton<InputModeManager>.instance.GetUIForAction(action);
        }
        ChangeIcon();
    }

    public void OnEnable() {
        ChangeIcon();
    }

    public void SetSecondaryIcon(IInteractable iconOrigin = null) {
        currentInteractable = iconOrigin;
    }

    public void CallForChange() {
        // The counter is reset in ChangeIcon. For example, with callsToChangeIcon at 3 the third
        // call swaps the icon, and with 0 or 1 every call does.
        count++;
        if(count >= callsToChangeIcon)
            ChangeIcon();
    }

    public void SetPlayerMovement(Vector2 direction) {
        if(!gameObject.activeInHierarchy || playerController == null)
            return;
        // The bool tracks whether the direction falls within the player's interact angle.
        iconAnimator.SetBool(interactingBoolHash, playerController.IsOnInteractAngle(direction, false));
    }

    public void UnsetPlayerMovement() {
        if(!gameObject.activeInHierarchy)
            return;
        iconAnimator.SetBool(interactingBoolHash, false);
    }

    public void ChangeIcon() {
        count = 0;
        //keep last interactable if new one doesn't have icon
        Sprite newImage = icon.sprite;
        Sprite lastImage = icon.sprite;
        if(currentInteractable != null && currentInteractable.GetInteractIcon() != null) {
            lastImage = currentInteractable.GetInteractIcon();
        }
        // Showing the button image now, with a different interactable icon available, switches to
        // that icon. Any other case returns to the button image, so repeated calls alternate
        // between the two.
        if (newImage == _interactButtonImage && lastImage != _interactButtonImage) {
            icon.sprite = lastImage;
            if(whileShowingRotateableIcon != null) {
                whileShowingRotateableIcon.enabled = true;
            }
        } else {
            icon.sprite = _interactButtonImage;
            if(IsUsingArrow()) {
                if(whileShowingRotateableIcon != null) {
                    whileShowingRotateableIcon.enabled = false;
                }
                // With the arrow shown and camera alignment off, the icon is pointed along this
                // object's up direction.
                icon.transform.up = transform.up;
            } else {
                if(whileShowingRotateableIcon != null) {
                    whileShowingRotateableIcon.enabled = true;
                }
            }
        }
    }

}
