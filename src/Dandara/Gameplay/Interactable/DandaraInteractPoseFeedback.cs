/*
 * Drives the player character's interaction poses on an Animator. It listens to the parent
 * PlayerController. On interact it turns the character toward the target through DandaraFeedback.
 * When the target exposes a feedback style, it raises the bool of the matching pose and lowers all
 * others. Unlocking, moving or attacking lowers every pose. FeedbackImmediate also fires a pose's
 * trigger so it plays at once, and each Pose computes its Animator parameter hashes lazily and
 * caches them.
 */
using UnityEngine;

public class DandaraInteractPoseFeedback : MonoBehaviour {
    private PlayerController player;
    private DandaraFeedback regularFeedback;

    public Animator anim;
    public Pose[] poses;

    [System.Serializable]
    public class Pose {
        public IInteractFeedbackStyle style;
        public string animationBool;
        public string animationImmediateTrigger;
        private int _boolHash;
        private int _immediateTriggerHash;
        public bool IsPosing { get; private set; }

        /// <summary>
        /// Computed on first read and cached. A zero result is recomputed on each read, and the Set
        /// methods skip any parameter whose hash is 0.
        /// </summary>
        public int BoolHash {
            get {
                if(_boolHash == 0) {
                    _boolHash = Animator.StringToHash(animationBool);
                }
                return _boolHash;
            }
        }
        public int ImmediateTriggerHash {
            get {
                if(_immediateTriggerHash == 0) {
                    _immediateTriggerHash = Animator.StringToHash(animationImmediateTrigger);
                }
                return _immediateTriggerHash;
            }
        }
        private int stateLayer = -1;

        public void Set(Animator anim, bool isTrue) {
            if(BoolHash != 0) {
                anim.SetBool(BoolHash, isTrue);
            }
            IsPosing = isTrue;
        }

        /// <summary>
        /// Fires the trigger first so the pose plays at once, then sets the bool so the Animator
        /// stays in it.
        /// </summary>
        public void SetImmediate(Animator anim, bool isTrue) {
            if(isTrue && ImmediateTriggerHash != 0) {
                anim.SetTrigger(ImmediateTriggerHash);
            }
            if(BoolHash != 0) {
                anim.SetBool(BoolHash, isTrue);
            }
            IsPosing = true;
        }

        private int GetStateLayer(Animator anim, int stateNameHash) {
            if(stateNameHash == 0) {
                return -1;
            }

            for(int layerId = 0; layerId < anim.layerCount; layerId++) {
                if(anim.HasState(layerId, stateNameHash)) {
                    return layerId;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Both components are looked up on this object or its parents; OnEnable relies on player being
    /// set here.
    /// </summary>
    private void Awake() {
        player = GetComponentInParent<PlayerController>();
        regularFeedback = GetComponentInParent<DandaraFeedback>();
    }

    /// <summary>
    /// Subscriptions are paired with the removals in OnDisable, so disabling and re-enabling does
    /// not add duplicate handlers.
    /// </summary>
    private void OnEnable() {
        player.OnInteract += OnInteract;
        player.OnUnlock += CancelAnyFeedback;
        player.OnAnyMovementOrAttack += CancelAnyFeedback;
    }

    private void OnDisable() {
        player.OnInteract -= OnInteract;
        player.OnUnlock -= CancelAnyFeedback;
        player.OnAnyMovementOrAttack -= CancelAnyFeedback;
    }

    private void CancelAnyFeedback() {
        foreach(var pose in poses) {
            pose.Set(anim, false);
        }
    }

    private void OnInteract(IInteractable interactable) {
        if(interactable == null)
            return;

        // The character is turned toward every interactable, before checking whether the
        // interactable has a pose style.
        regularFeedback.CheckFlipAim(interactable.transform.position - transform.position);

        IInteractableWithFeedback feedbackInteractable = interactable as IInteractableWithFeedback;
        // The Equals(null) test catches a destroyed Unity object, which passes the plain C# null
        // check but compares equal to null.
        if(feedbackInteractable == null || feedbackInteractable.Equals(null))
            return;

        Feedback(feedbackInteractable.HowToInteractWith());
    }

    /// <summary>
    /// Only poses whose style matches end up raised; with None, or a style no pose has, every pose
    /// ends lowered.
    /// </summary>
    public void Feedback(IInteractFeedbackStyle style) {
        if(style == IInteractFeedbackStyle.None) {
            CancelAnyFeedback();
        } else {
            foreach(var pose in poses) {
                if(pose.style == style) {
                    pose.Set(anim, true);
                } else {
                    pose.Set(anim, false);
                }
            }
        }
    }

    /// <summary>
    /// Lowers every pose first, then triggers only the first pose whose style matches, so at most
    /// one pose plays.
    /// </summary>
    public void FeedbackImmediate(IInteractFeedbackStyle style) {
        CancelAnyFeedback();
        if(style == IInteractFeedbackStyle.None)
            return;

        foreach(var pose in poses) {
            if(pose.style == style) {
                pose.SetImmediate(anim, true);
                break;
            }
        }
    }
}
