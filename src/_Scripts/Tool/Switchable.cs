/*
 * Holds a single on/off state and pushes it to sprites, behaviours, game objects, an Animator,
 * UnityEvents, linked Switchable components and ISwitchable components on listed objects. Every
 * change runs through UpdateState: SetState applies a state immediately, without events and with
 * the animator snapped to its state, while TurnOn and TurnOff apply a transition that fires
 * eventOn or eventOff. The first UpdateState caches the animator hash and the target lists, and
 * each call saves _isOn when a save ID and a SaveManager exist. OnEnable picks the first state
 * from the save, a story event or startsOn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Switchable : MonoBehaviour
{
    [HeaderAttribute("Save Control")]
    public string uniqueSaveID = string.Empty;
    
    /// <summary>
    /// Passed as the third argument of SaveManager.Set on every save of this state.
    /// </summary>
    public bool useTemporarySave;

    public bool useUniquePrefix;
    public bool useParentNameInUniquePrefix = false;

    /// <summary>
    /// Read in OnEnable only on the first enable and only when no saved value exists: the state
    /// becomes the story event's value. startsOffIf is read only when startsOnIf is NONE, and it
    /// gives the inverse of its event.
    /// </summary>
    public StoryEvent startsOnIf = StoryEvent.NONE;
    public StoryEvent startsOffIf = StoryEvent.NONE;
    
    /// <summary>
    /// Fallback first state, used when there is no saved value and both story events are NONE.
    /// </summary>
    public bool startsOn = false;
    
    [SerializeField] 
    [ReadOnly]
    private bool _isOn = false;

    [HeaderAttribute("Animator stuff")]
    public Animator animator;

    public string animStateOn = "On";
    public string animStateOff = "Off";
    public string animBoolOn = "On";
    public bool neverImmediateAnimation = false;
    public int animStateLayer = 0;

    /// <summary>
    /// When set, IsOn without immediate also requires the animator to be in animStateOn, and
    /// animator state events trigger a second, non-immediate update.
    /// </summary>
    public bool animatorDefinesWhenOn;

    [Serializable]
    public class AnimatorDefinedVariables
    {
        /// <summary>
        /// Matched against the eventID of CallEventOutside behaviours on the animator; both IDs
        /// subscribe the same handler, OnAnimatorEvent.
        /// </summary>
        public int onCallEventBehaviourID = 0;
        public int offCallEventBehaviourID = 1;
    }

    public AnimatorDefinedVariables ifAnimatorDefines;

    /// <summary>
    /// Hash of animBoolOn, filled on the first UpdateState before any SetBool call uses it.
    /// </summary>
    private int animBoolOnHash;
    
    
    [HeaderAttribute("Events control")]
    public UnityEvent eventOn;

    public UnityEvent eventOff;

    [HeaderAttribute("Switchables control")]
    public bool autoGetFromChidren = true;

    [HeaderAttribute("Monobehaviours control")]
    public Behaviour[] enabledWhenOn;

    public Behaviour[] disabledWhenOn;

    [HeaderAttribute("GameObjects control")]
    public GameObject[] activatedWhenOn;

    public GameObject[] deactivatedWhenOn;

    public Switchable[] switchables;

    [Space(10)]
    public SubSwitchablesControl subSwitchables;
    
    [Serializable]
    public class SubSwitchablesControl
    {
        public GameObject[] immediateOnWhenOn;
        public GameObject[] immediateOffWhenOn;
        
        /// <summary>
        /// Built by GrabISwitchables; each stays null if its matching array is null, and SetActions
        /// and SetActionsImmediate then skip it.
        /// </summary>
        private List<ISwitchable> onWhenOn;
        private List<ISwitchable> offWhenOn;

        /// <summary>
        /// Collects every ISwitchable component from each listed object, skipping null entries and
        /// the instance passed as notAddeable so the owner does not drive itself. Calling it again
        /// replaces both lists.
        /// </summary>
        internal void GrabISwitchables(ISwitchable notAddeable)
        {
            if (immediateOnWhenOn != null)
            {
                onWhenOn = new List<ISwitchable>(immediateOnWhenOn.Length);
                foreach (GameObject go in immediateOnWhenOn)
                {
                    if (go == null)
                    {
                        continue;
                    }
                    foreach (ISwitchable i in go.GetComponents<ISwitchable>())
                    {
                        if (i != notAddeable)
                        {
                            onWhenOn.Add(i);
                        }
                    }
                }
            }

            if (immediateOffWhenOn != null)
            {
                offWhenOn = new List<ISwitchable>(immediateOffWhenOn.Length);
                foreach (GameObject go in immediateOffWhenOn)
                {
                    if (go == null)
                    {
                        continue;
                    }
                    foreach (ISwitchable i in go.GetComponents<ISwitchable>())
                    {
                        if (i != notAddeable)
                        {
                            offWhenOn.Add(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Objects in onWhenOn copy the given state and objects in offWhenOn take the opposite, all
        /// through the immediate calls.
        /// </summary>
        public void SetActionsImmediate(bool on)
        {
            if (onWhenOn != null)
            {
                foreach (ISwitchable onObjs in onWhenOn)
                {
                    // The Equals(null) test catches Unity objects destroyed after they were
                    // collected, which the plain null test through the interface does not see.
                    if (onObjs == null || onObjs.Equals(null))
                    {
                        continue;
                    }
                    
                    if (on)
                    {
                        onObjs.TurnOnImmediate();
                    }
                    else
                    {
                        onObjs.TurnOffImmediate();
                    }
                }
            }

            if (offWhenOn != null)
            {
                foreach (ISwitchable offObjs in offWhenOn)
                {
                    if (offObjs == null || offObjs.Equals(null))
                    {
                        continue;
                    }
                    if (on)
                    {
                        offObjs.TurnOffImmediate();
                    }
                    else
                    {
                        offObjs.TurnOnImmediate();
                    }
                }
            }
        }

        /// <summary>
        /// Same mapping as SetActionsImmediate but through TurnOn and TurnOff, so the targets run
        /// their normal transitions.
        /// </summary>
        public void SetActions(bool on)
        {
            if (onWhenOn != null)
            {
                foreach (ISwitchable onObjs in onWhenOn)
                {
                    if (onObjs == null || onObjs.Equals(null))
                    {
                        continue;
                    }
                    if (on)
                    {
                        onObjs.TurnOn();
                    }
                    else
                    {
                        onObjs.TurnOff();
                    }
                }
            }

            if (offWhenOn != null)
            {
                foreach (ISwitchable offObjs in offWhenOn)
                {
                    if (offObjs == null || offObjs.Equals(null))
                    {
                        continue;
                    }
                    if (on)
                    {
                        offObjs.TurnOff();
                    }
                    else
                    {
                        offObjs.TurnOn();
                    }
                }
            }
        }
    }

    [HeaderAttribute("Renderers")]
    public Image image;
    public SpriteRenderer spriteRenderer;
    public Sprite spriteOn;
    public Sprite spriteOff;

    /// <summary>
    /// Child Switchables plus the switchables array, built once on the first UpdateState; children
    /// added later are not picked up.
    /// </summary>
    private List<Switchable> allSwitchables;

    /// <summary>
    /// Becomes true at the end of the first UpdateState; TurnOn, TurnOff, OnEnable and
    /// OnAnimatorEvent branch on it.
    /// </summary>
    private bool _started = false;

    private void GetChildrenSwitchables(List<Switchable> instantiatedList)
    {
        GetComponentsInChildren(instantiatedList);
        // GetComponentsInChildren includes this object's own component, so it is removed to keep a
        // Switchable from driving itself.
        instantiatedList.Remove(this);
    }

    private string GetUniqueIDPrefix()
    {
        return (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Returns uniqueSaveID as is, or with the active scene name in front and, when
    /// useParentNameInUniquePrefix is set, the names of this object and each ancestor appended,
    /// nearest first. Example: scene Level1, uniqueSaveID Door, object Lever under Room gives
    /// Level1DoorLeverRoom. With the prefix, an empty uniqueSaveID still gives a non-empty key.
    /// </summary>
    public string GetUniqueSaveID()
    {
        if (useUniquePrefix)
        {
            string id = GetUniqueIDPrefix() + uniqueSaveID;

            if (useParentNameInUniquePrefix)
            {
                for (Transform parent = transform; parent != null; parent = parent.parent)
                {
                    id += parent.name;
                }
            }

            return id;
        }

        return uniqueSaveID;
    }
    
    
    /// <summary>
    /// Draws an editor line from this object to each linked Switchable and to each object listed in
    /// subSwitchables, using the same child lookup as UpdateState but rebuilt on every draw.
    /// </summary>
    public void OnDrawGizmos()
    {
        List<Switchable> list = new List<Switchable>(transform.childCount);
        if (autoGetFromChidren)
        {
            GetChildrenSwitchables(list);
        }

        if (switchables != null && switchables.Length > 0)
        {
            list.AddRange(switchables);
        }

        foreach (Switchable i in list)
        {
            if (i != this)
            {
                Gizmos.DrawLine(transform.position, i.transform.position);
            }
        }

        if (subSwitchables != null)
        {
            if (subSwitchables.immediateOnWhenOn != null)
            {
                foreach (GameObject i in subSwitchables.immediateOnWhenOn)
                {
                    if (i == null)
                    {
                        continue;
                    }
                
                    if (i != this)
                    {
                        Gizmos.DrawLine(transform.position, i.transform.position);
                    }
                }
            }
        
            if (subSwitchables.immediateOffWhenOn != null)
            {
                foreach (GameObject i in subSwitchables.immediateOffWhenOn)
                {
                    if (i == null)
                    {
                        continue;
                    }

                    if (i != this)
                    {
                        Gizmos.DrawLine(transform.position, i.transform.position);
                    }
                }
            }
        }

    }
    
    /// <summary>
    /// With immediate set or without animatorDefinesWhenOn, returns _isOn. Otherwise it is true
    /// only while _isOn is true and the animator's current state on animStateLayer is named
    /// animStateOn, so turning on reads as off until the animator reaches that state, while turning
    /// off reads as off at once.
    /// </summary>
    public bool IsOn(bool immediate = false)
    {
        if (immediate || !animatorDefinesWhenOn)
        {
            return _isOn;
        }
        
        if (animator != null)
        {
            bool onState = (animator.GetCurrentAnimatorStateInfo(animStateLayer).IsName(animStateOn));
            return (onState && _isOn);
        }
        else
        {
            return _isOn;
        }
    }

    protected virtual void Awake()
    {
    }

    private void UpdateState(bool immediate)
    {

        // Lazy setup on the first call, which comes from SetState in OnEnable or from TurnOn or
        // TurnOff.
        if (!_started)
        {
            animBoolOnHash = Animator.StringToHash(animBoolOn);
            subSwitchables.GrabISwitchables(this as ISwitchable);
            allSwitchables = new List<Switchable>(transform.childCount);
            if (autoGetFromChidren)
            {
                GetChildrenSwitchables(allSwitchables);
            }
            allSwitchables.AddRange(switchables);
            _started = true;
        }
        
        // The save happens before any effect runs and stores the raw _isOn, even while IsOn still
        // reports off during an animator transition.
        if (GetUniqueSaveID() != null && GetUniqueSaveID() != string.Empty 
                                    && PersistentSingleton<SaveManager>.instance != null)
        {
            PersistentSingleton<SaveManager>.instance.Set(GetUniqueSaveID(), _isOn, useTemporarySave);
        }
        

        Sprite sprite = IsOn(immediate) ? spriteOn : spriteOff;

        if (sprite != null)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }

            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }

        // Events fire only for transitions; SetState calls, including the restore in OnEnable,
        // never invoke eventOn or eventOff.
        if (!immediate)
        {
            if (IsOn())
            {
                eventOn?.Invoke();
            }
            else
            {
                eventOff?.Invoke();
            }
        }

        // Non-immediate updates use IsOn, so with an animator-defined state these targets stay off
        // until the animator enters animStateOn and OnAnimatorEvent runs this method again.
        foreach (Behaviour be in enabledWhenOn)
        {
            if (be == null)
            {
                continue;
            }

            be.enabled = IsOn(immediate);
        }

        foreach (Behaviour be in disabledWhenOn)
        {
            if (be == null)
            {
                continue;
            }

            be.enabled = !IsOn(immediate);
        }

        foreach (GameObject go in activatedWhenOn)
        {
            if (go == null)
            {
                continue;
            }

            go.SetActive(IsOn(immediate));
        }

        foreach (GameObject go in deactivatedWhenOn)
        {
            if (go == null)
            {
                continue;
            }

            go.SetActive(!IsOn(immediate));
        }

        if (animator)
        {
            // An immediate update snaps the animator to the matching state with a zero-length
            // cross-fade unless neverImmediateAnimation is set; the bool parameter is set in both
            // branches so the animator's own transitions follow _isOn.
            if (!neverImmediateAnimation && immediate)
            {
                if (_isOn)
                {
                    animator.CrossFade(animStateOn, 0f);
                }
                else
                {
                    animator.CrossFade(animStateOff, 0f);
                }

                animator.SetBool(animBoolOnHash, _isOn);
            }
            else
            {
                animator.SetBool(animBoolOnHash, _isOn);
            }
        }

        foreach (Switchable s in allSwitchables)
        {
            if (s != this)
            {
                // Linked Switchables copy the update kind: immediate updates pass the raw state to
                // SetState, transitions call TurnOn or TurnOff based on IsOn, and those return
                // early when the child already matches.
                if (immediate)
                {
                    s.SetState(_isOn);
                }
                else
                {
                    if (IsOn())
                    {
                        s.TurnOn();
                    }
                    else
                    {
                        s.TurnOff();
                    }
                }
            }
        }

        // Sub-switchables follow the same split: the raw state when immediate, IsOn for
        // transitions.
        if (immediate)
        {
            subSwitchables.SetActionsImmediate(_isOn);
        }
        else
        {
            subSwitchables.SetActions(IsOn());
        }
    }

    public virtual void OnEnable()
    {
        // On the first enable the state comes, in order of priority, from the saved value, from
        // startsOnIf, from startsOffIf inverted, or from startsOn. Later enables reapply the
        // current raw state to all targets immediately.
        if (!_started)
        {
            if (GetUniqueSaveID() != null && GetUniqueSaveID() != string.Empty && PersistentSingleton<SaveManager>.instance != null
                && PersistentSingleton<SaveManager>.instance.Has(GetUniqueSaveID()))
            {
                // The saved value is cast to bool, so the entry under this key must hold a bool.
                SetState((bool) PersistentSingleton<SaveManager>.instance.Get(GetUniqueSaveID()));
            }
            else if (startsOnIf != StoryEvent.NONE)
            {
                SetState(PersistentSingleton<StoryManager>.instance.GetEvent(startsOnIf));
            }
            else if (startsOffIf != StoryEvent.NONE)
            {
                SetState(!PersistentSingleton<StoryManager>.instance.GetEvent(startsOffIf));
            }
            else
            {
                SetState(startsOn);
            }
        }
        else
        {
            SetState(IsOn(true));
        }

        // Listeners are added on each enable and removed on each disable, so there is one
        // subscription per enabled period.
        if (animator != null && animatorDefinesWhenOn)
        {
            SubscribeAnimatorEvents();   
        }
        
    }

    public virtual void OnDisable()
    {
        if (animator && animatorDefinesWhenOn)
        {
            UnsubscribeAnimatorEvents();
        }
    }

    /// <summary>
    /// Adds OnAnimatorEvent to every CallEventOutside behaviour on the animator whose eventID
    /// equals either configured ID; the others are ignored.
    /// </summary>
    private void SubscribeAnimatorEvents()
    {
        var events = animator.GetBehaviours<CallEventOutside>();

        foreach (CallEventOutside ceo in events)
        {
            if (ceo.eventID == ifAnimatorDefines.onCallEventBehaviourID)
            {
                ceo.AddEventListener(OnAnimatorEvent);
            }
            else if (ceo.eventID == ifAnimatorDefines.offCallEventBehaviourID)
            {
                ceo.AddEventListener(OnAnimatorEvent);
            }
        }
    }

    private void UnsubscribeAnimatorEvents()
    {
        var events = animator.GetBehaviours<CallEventOutside>();

        foreach (CallEventOutside ceo in events)
        {
            if (ceo.eventID == ifAnimatorDefines.onCallEventBehaviourID)
            {
                ceo.RemoveEventListener(OnAnimatorEvent);
            }
            else if (ceo.eventID == ifAnimatorDefines.offCallEventBehaviourID)
            {
                ceo.RemoveEventListener(OnAnimatorEvent);
            }
        }
    }

    /// <summary>
    /// Ignored until the first UpdateState has run. On OnEnter of a subscribed state it reruns a
    /// non-immediate update so that effects gated by IsOn apply once the animator has reached the
    /// new state; this also invokes eventOn or eventOff again.
    /// </summary>
    private void OnAnimatorEvent(AnimatorStateEvent evnt)
    {
        if (!_started)
        {
            return;
        }

        if (evnt == AnimatorStateEvent.OnEnter)
        {
            UpdateState(false);
        }
    }

    /// <summary>
    /// Sets the raw state and applies it immediately even when it is unchanged; used for restoring
    /// and for propagation from a parent Switchable.
    /// </summary>
    public void SetState(bool on)
    {
        _isOn = on;
        UpdateState(true);
    }

    [Button]
    public virtual void TurnOn()
    {
        // Before the first update, the opposite state is applied immediately so the change below
        // is a real transition. Example: on a fresh object TurnOn first runs SetState(false), then
        // sets _isOn true and runs UpdateState(false), which fires eventOn.
        if (!_started)
        {
            SetState(false);
        }

        // When it is already on nothing runs, so repeated calls fire no events.
        if (_isOn)
        {
            return;
        }

        _isOn = true;
        UpdateState(false);
    }

    [Button]
    public virtual void TurnOff()
    {
        // Mirror of TurnOn: a fresh object is first set on immediately so that turning it off
        // fires eventOff.
        if (!_started)
        {
            SetState(true);
        }

        if (!_isOn)
        {
            return;
        }

        _isOn = false;
        UpdateState(false);
    }

    /// <summary>
    /// Decides from IsOn, so with an animator-defined state still moving towards on, Switch calls
    /// TurnOn, which returns early because _isOn is already true.
    /// </summary>
    public void Switch()
    {
        if (!IsOn())
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    /// <summary>
    /// Unlike SetState, this goes through TurnOn or TurnOff and so does nothing when the raw state
    /// already matches.
    /// </summary>
    public void SwitchTo(bool on)
    {
        if (on)
        {
          TurnOn();  
        }
        else
        {
          TurnOff();  
        }
        
    }
}
