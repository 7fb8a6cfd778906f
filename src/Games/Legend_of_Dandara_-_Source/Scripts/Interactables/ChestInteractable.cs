/*
 * Abstract base for interactable chests. Subclasses report the used state and do the actual
 * opening, and this class handles feedback. Interact reads IsUsed before calling
 * OnInteractWithChest, so the punch tween and the sound reflect the chest's state before this
 * interaction. The Animator's "On" bool follows "not used", refreshed either right after Interact
 * or after the player's interact animation calls InteractAnimationCallback, depending on
 * animateWhenPlayerAnimationEnds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

[RequireComponent(typeof(Animator))]
public abstract class ChestInteractable : MonoBehaviour, IInteractable, IInteractableWithFeedback
{
    private Animator _animator;

    [Header("Interactable")]
    public Sprite interactIcon = null;
    public IInteractFeedbackStyle interactStyle = IInteractFeedbackStyle.TurnBack;
    public IInteractFeedbackStyle interactEmptyStyle = IInteractFeedbackStyle.None;

    [Header("Saving")]
    [SerializeField]
    private string _uniqueSceneID;
    public bool tweenIfUsed = true;

    [Header("Feedbacks")]
    public Transform transformToTween;
    public bool animateWhenPlayerAnimationEnds = false;
    public PunchFeedbackInspector tweenInfo = new PunchFeedbackInspector();
    public SoundsInspector sfxInfo = new SoundsInspector();

    [Serializable]
    public class SoundsInspector
    {
        public SoundEffect sfxOnPreInteract = new SoundEffect();
        public SoundEffect sfxOnInteract = new SoundEffect();
        public SoundEffect sfxOnInteractUsed = new SoundEffect();
        public SoundEffect sfxOnTouch = new SoundEffect();
        public SoundEffect sfxOnUntouch = new SoundEffect();
    }

    // Events ----------------------------------------------------
    public event DelInteractableEvent OnDisabled;

    // Internal Methods -------------------------------------------
    protected abstract bool IsUsed();
    protected abstract void OnInteractWithChest();
    protected abstract void OnUseChest();

    // End of Internal Methods ----------------------------------

    private void Reset()
    {
        // Reset runs when the component is added or reset in the editor, so transformToTween
        // points at this object by default.
        if (transformToTween == null)
        {
            transformToTween = transform;
        }
    }

    private void Start()
    {
        _animator = GetComponent<Animator>();
        UpdateAnimator();
    }

    protected string GetUniqueID()
    {
        // Prefixing the active scene's name makes the key differ between scenes even when two
        // chests share the same _uniqueSceneID.
        return SceneManager.GetActiveScene().name + _uniqueSceneID;
    }

    private void UpdateAnimator()
    {
        _animator.SetBool("On", !IsUsed());
    }

    public bool CanInteract()
    {
        return true;
    }

    public void Interact(PlayerController player)
    {
        // Example: on a first open IsUsed is false, so sfxOnInteract plays and the tween always
        // runs; on later interactions sfxOnInteractUsed plays, and the tween runs only when
        // tweenIfUsed is set.
        FeedbackInteract(IsUsed());
        OnInteractWithChest();

        // In this mode the "On" bool is refreshed now, after OnInteractWithChest may have changed
        // the used state; otherwise it waits for InteractAnimationCallback.
        if (!animateWhenPlayerAnimationEnds)
            UpdateAnimator();
    }

    public void InteractAnimationCallback()
    {
        OnUseChest();

        if (animateWhenPlayerAnimationEnds)
            UpdateAnimator();
    }

    public Sprite GetInteractIcon()
    {
        if (interactIcon != null)
        {
            return interactIcon;
        }

        // Without its own icon, the chest falls back to the HUD's generic Check icon, or null when
        // there is no HUD.
        HUDManager hud = PersistentSingleton<HUDManager>.instance;
        if (hud != null)
        {
            return hud.GetInteractIcon(HUDManager.InteractIconID.Check);
        }

        return null;
    }

    public void PreInteractFeedback(float amountOfFeedback)
    {
        if (sfxInfo != null && sfxInfo.sfxOnPreInteract != null)
        {
            sfxInfo.sfxOnPreInteract.PlaySound(transform);
        }
    }

    [Button]
    private void FeedbackInteract(bool used)
    {
        if (transformToTween == null)
        {
            transformToTween = transform;
        }

        if (tweenInfo != null && (tweenIfUsed || !used))
        {
            tweenInfo.Tween(transformToTween);
        }

        if (!used)
        {
            if (sfxInfo != null && sfxInfo.sfxOnInteract != null)
            {
                sfxInfo.sfxOnInteract.PlaySound(transform);
            }
        }
        else
        {
            if (sfxInfo != null && sfxInfo.sfxOnInteractUsed != null)
            {
                sfxInfo.sfxOnInteractUsed.PlaySound(transform);
            }
        }
    }

    public void TouchedFeedback()
    {
        // A used chest stays silent when touched or left.
        if (IsUsed()) return;

        if (sfxInfo != null && sfxInfo.sfxOnTouch != null)
        {
            sfxInfo.sfxOnTouch.PlaySound(transform);
        }
    }

    public void UntouchedFeedback()
    {
        if (IsUsed()) return;

        if (sfxInfo != null && sfxInfo.sfxOnUntouch != null)
        {
            sfxInfo.sfxOnUntouch.PlaySound(transform);
        }
    }

    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }

    Transform IInteractable.transform
    {
        get
        {
            return transform;
        }
    }

    public IInteractFeedbackStyle HowToInteractWith()
    {
        // A used chest switches to interactEmptyStyle, which is None by default.
        if (IsUsed())
            return interactEmptyStyle;

        return interactStyle;
    }
}
