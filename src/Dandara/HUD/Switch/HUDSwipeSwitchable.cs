/*
 * Drives nested HUD menus from pointer events. In Awake each node finds its nearest ancestor node
 * as parent and every descendant node as children, and Start builds its options from its direct
 * child transforms. Touching or hovering a node calls EnteredChild up the parent chain, which
 * turns off the other descendants and records the entered node as the selection on the root only.
 * When a node that is on turns off while holding a selection, it fires that node's effect and
 * onUntouch, so closing commits the choice. An unlocked gating story event, an input mode change
 * and, when onlyUsableOnPlayerUnlocked, a player lock or movement each turn the node off.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Dandara.Input;

public class HUDSwipeSwitchable : Switchable, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
{
	[SpaceAttribute(10)]
	[HeaderAttribute("HUD Swipe Switchable")]
	[ReadOnly]
	public bool interactable = true;
	/// <summary>
	/// When false, pointer enter is ignored and only pointer down opens the node.
	/// </summary>
	public bool noticeHover = true;
	/// <summary>
	/// The player is fetched in Awake only when this is set; the node then refuses to open while
	/// the player is locked, and closes on a lock or on any movement or attack.
	/// </summary>
	public bool onlyUsableOnPlayerUnlocked;
	/// <summary>
	/// This flag and the next act on pointer up inside a node that holds a selection; this one
	/// drops the selection first, so the closing TurnOff fires no effect.
	/// </summary>
	public bool cancelEffectIfUntouchInsideAfterLeaving;
	public bool turnOffIfUntouchInsideAfterLeaving;
	[Serializable]
	public class ObjectAndStoryEventTuple {
		public GameObject gameObject;
		public StoryEvent storyEventToOpen;
	}
	[SpaceAttribute]
	public ObjectAndStoryEventTuple[] onlyActivateableIfStory;
	public Transform[] notInMenu;
	/// <summary>
	/// Zero or less disables the check; otherwise the node's GameObject is deactivated when it has
	/// fewer options, so the default 1 hides a node left with none.
	/// </summary>
	public int deactivateIfLessThanMenuOptions = 1;
	/// <summary>
	/// The node is interactable only with more options than this; the default -1 keeps it
	/// interactable even with zero options, since 0 &gt; -1.
	/// </summary>
	public int interactableIfHasMoreThanMenuOptions = -1;

	private RectTransform rect;
	/// <summary>
	/// Nearest HUDSwipeSwitchable above this one, searched from the parent transform so this
	/// component is not found; null on a root node.
	/// </summary>
	private HUDSwipeSwitchable parent;
	/// <summary>
	/// Every HUDSwipeSwitchable below this one at any depth, inactive ones included, not only
	/// direct children.
	/// </summary>
	private HUDSwipeSwitchable[] children;
	/// <summary>
	/// Pointer entry stores the selection only on the root through SetLastChildActive, while Select
	/// stores it on whichever node it is called on.
	/// </summary>
	private HUDSwipeSwitchable lastChildActive;

	[HeaderAttribute("If has an effect, cant have children with effects")]
	public UnityEvent onUntouch;
	public UnityEvent effect;

	/// <summary>
	/// Direct child rects not listed in notInMenu and whose story gate is open; rebuilt in Start
	/// and whenever a gating story event unlocks.
	/// </summary>
	protected RectTransform[] swipeMenuOptions;

	protected PlayerController player;

	protected virtual void GetSwipeMenuOptions () {
		List<RectTransform> buildMenuOptions = new List<RectTransform>(transform.childCount);

		for(int i = 0, image = transform.childCount; i < image; i++) {
			bool allowAddChild = true;
			RectTransform child = transform.GetChild(i) as RectTransform;

			// Makes sure current child being checked isn't in the notInMenu list
			foreach (var notInTransform in notInMenu)
			{
				if (notInTransform == child)
				{
					allowAddChild = false;
					break;
				}
			}

			// The story gate runs only in play mode with a StoryManager present, and it also hides
			// locked options and reactivates unlocked ones.
			if (Application.isPlaying && PersistentSingleton<StoryManager>.instance) {
				foreach (var obj in onlyActivateableIfStory) {
					if (obj.gameObject == child.gameObject) {
						if (!PersistentSingleton<StoryManager>.instance.GetEvent(obj.storyEventToOpen)) {
							obj.gameObject.SetActive(false);
							allowAddChild = false;
							break;
						} else {
							obj.gameObject.SetActive(true);
						}
					}
				}
			}

			if (allowAddChild) {
				buildMenuOptions.Add(child);
			}
		}

		swipeMenuOptions = buildMenuOptions.ToArray();

		// For example, with two options and the default -1, 2 > -1 and the node is interactable; a
		// threshold of 2 would make it not interactable.
		if (swipeMenuOptions.Length > interactableIfHasMoreThanMenuOptions) {
			interactable = true;
		} else {
			interactable = false;
		}

		// With a threshold of 3, two options switch this GameObject off and a rebuild that reaches
		// three switches it back on.
		if (deactivateIfLessThanMenuOptions > 0) {
			if (swipeMenuOptions.Length < deactivateIfLessThanMenuOptions) {
				gameObject.SetActive(false);
			} else {
				gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Returns true when there is no StoryManager or obj has no entry; otherwise it returns the
	/// unlock state of the first matching entry's event.
	/// </summary>
	protected virtual bool CheckIfHasStory(GameObject obj) {
		if (!PersistentSingleton<StoryManager>.instance) {
			return true;
		}
		
		foreach (var o in onlyActivateableIfStory) {
			if (o.gameObject == obj) {
				Debug.LogFormat("Has story for {0}? (Which is {2}) {1}", obj.name, PersistentSingleton<StoryManager>.instance.GetEvent(o.storyEventToOpen), o.storyEventToOpen);
				return PersistentSingleton<StoryManager>.instance.GetEvent(o.storyEventToOpen);
			}
		}
		return true;
	}

	protected virtual void Reset () {
		if (GetComponentInParent<HUDSwipeSwitchable>() != null) {
			noticeHover = true;
		} else {
			noticeHover = false;
		}
	}

	protected override void Awake() {
		base.Awake();
		rect = GetComponent<RectTransform>();
		// transform.parent must exist; starting the search there keeps this component out of the
		// result.
		parent = transform.parent.GetComponentInParent<HUDSwipeSwitchable>();

		// GetComponentsInChildren also returns this node's own component, hence the filter on the
		// next line.
		children = GetComponentsInChildren<HUDSwipeSwitchable>(true);
		children = children.Where(x => x != this).ToArray();

		if (PersistentSingleton<GameManager>.instance && onlyUsableOnPlayerUnlocked) {
			player = PersistentSingleton<GameManager>.instance.GetPlayer();
		}

		// Subscribing here rather than in OnEnable lets inactive nodes still rebuild when a story
		// event unlocks; OnDestroy removes the handler.
		if (PersistentSingleton<StoryManager>.instance) {
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked += OnEventUnlocked;
		}
	}

	void OnDestroy ()
	{
		if (PersistentSingleton<StoryManager>.instance) {
			PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= OnEventUnlocked;
		}
	}

	protected virtual void Start() {
		// Options must exist before TurnOn or TurnOff, because the subclass overrides lay out and
		// animate swipeMenuOptions.
		GetSwipeMenuOptions();
		
		if (startsOn) {
			TurnOn();
		} else {
			TurnOff();
		}
	}

	public override void OnEnable() {
		if (PersistentSingleton<InputModeManager>.instance) {
			PersistentSingleton<InputModeManager>.instance.OnChangeInputMode += OnInputMode;
		}
		if (player != null && onlyUsableOnPlayerUnlocked) {
			player.OnLock += OnPlayerLock;
			player.OnAnyMovementOrAttack += OnAnyPlayerMovement;
		}
		base.OnEnable();
	}

	public override void OnDisable()
	{
		if (PersistentSingleton<InputModeManager>.instance) {
			PersistentSingleton<InputModeManager>.instance.OnChangeInputMode -= OnInputMode;
		}
		if (player != null && onlyUsableOnPlayerUnlocked) {
			player.OnLock -= OnPlayerLock;
			player.OnAnyMovementOrAttack -= OnAnyPlayerMovement;
		}
		base.OnDisable();
	}

	private void OnInputMode (InputModeManager.InputMode mode) {
		TurnOff();
	}

	/// <summary>
	/// Only an event that gates one of this node's options triggers a rebuild, after which the node
	/// is closed.
	/// </summary>
	private void OnEventUnlocked(StoryEvent e)
	{
		foreach (var obj in onlyActivateableIfStory) {
			if (obj.storyEventToOpen == e) {
				GetSwipeMenuOptions();
				TurnOff();
				break;
			}
		}
	}

	private void OnAnyPlayerMovement() {
		TurnOff();
	}

	private void OnPlayerLock(string lockID) {
		TurnOff();
	}

	#region Functions
	/* -------------------------------------------------- 
	 * SOME FUNCTIONS
	 * --------------------------------------------------
	 */

	protected bool AlreadyLeft() {
		// True whenever any selection is recorded on this node.
		return lastChildActive != null;
	}

	protected bool IsMouseMode() {
		// With no InputModeManager, pointer entry is handled as a touch.
		if (InputModeManager.instance == null) {
			return false;
		}
		return InputModeManager.instance.Mode == InputModeManager.InputMode.MouseAndKeyboard;
	}

	protected bool IsPressingMouse() {
		return Input.GetMouseButton(0);
	}
	#endregion

	#region Interactions
	/* -------------------------------------------------- 
	 * INTERACTIONS
	 * --------------------------------------------------
	 */
	public void OnPointerDown (PointerEventData eventData) {
		if (!interactable) {
			return;
		}

		OnTouchDown();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!interactable) {
			return;
		}
		if (noticeHover) {
			// A mouse that enters without its button held counts as a hover; a drag or a touch
			// counts as a touch entering.
			if (IsMouseMode() && !IsPressingMouse()) {
				OnHoverMouse();
			} else {
				OnTouchEnter();
			}
		}
	}

	public void OnPointerUp (PointerEventData eventData) 
	{
		if (!interactable) {
			return;
		}

		// OnTouchUpInsideAfterLeft must run before OnTouchUpInside: clearing the selection first
		// means the TurnOff inside CloseEverything fires no effect.
		if (IsPointerInsideButton(eventData.position)) {
			if (AlreadyLeft()) {
				OnTouchUpInsideAfterLeft();
			}
			OnTouchUpInside();
		} else {
			OnTouchUpOutside();
		}
	}

	protected bool HasEffect() {
		return onUntouch.GetPersistentEventCount() > 0 || effect.GetPersistentEventCount() > 0;
	}

	protected virtual bool CanBeSelected(GameObject obj) {
		bool can = CheckIfHasStory(obj);
		return can;
	}

	public bool IsSelecting() {
		// True only when the recorded selection is a node other than this one.
		return lastChildActive != null && lastChildActive != this;
	}

	public void HideSelected() {
		// Turns off the selected node and then each ancestor up to the root; a root that is on and
		// still holds the selection fires it as it turns off.
		var element = lastChildActive;
		while (element != null) {
			element.TurnOff();
			element = element.parent;
		}
	}

	public void ShowSelected() {
		// A selection must exist; re-hovering it runs EnteredChild up the chain, closing its
		// siblings and recording it on the root again.
		TurnOn();
		lastChildActive.OnHoverMouse();
	}

	public void Select(StoryEvent evnt) {
		// Selects the option of the first entry gated by evnt; with no match, or with no
		// HUDSwipeSwitchable on that option, the selection stays unchanged.
		foreach (var obj in onlyActivateableIfStory) {
			if (obj.storyEventToOpen == evnt) {
				Select(obj.gameObject.GetComponent<HUDSwipeSwitchable>());
				return;
			}
		}
		return;
	}

	public void Select(HUDSwipeSwitchable obj) {
		if (obj == null) {
			return;
		}

		lastChildActive = obj;		
	}

	/// <summary>
	/// Steps from the current selection with wraparound: with four options at index 0 and walk -1,
	/// (0 - 1) % 4 = -1, which is corrected to 3. If the target fails CanBeSelected, it recurses
	/// with a unit step and amountWalked grown by walk, and it returns once that count exceeds the
	/// option count.
	/// </summary>
	private void SelectWalk(int walk, int amountWalked = 0) {
		RectTransform[] list;
		var currentIndex = GetCurrentIndex(out list);
		if (currentIndex == -1) return;

		if (Mathf.Abs(amountWalked) > list.Length) { return; }

		var index = (currentIndex + walk) % list.Length;
		if (index < 0) {
			index += list.Length;
		}
		
		if (CanBeSelected(list[index].gameObject)) {
			lastChildActive = list[index].GetComponent<HUDSwipeSwitchable>();
		} else {
			SelectWalk(walk < 0 ? -1 : 1, amountWalked + walk);
		}
	}

	public void SelectNext() {
		SelectWalk(1);
	}

	public void SelectBefore() {
		SelectWalk(-1);
	}

	/// <summary>
	/// lastChildActive must be non-null; returns -1 and logs when it is not among the options.
	/// </summary>
	private int GetCurrentIndex(out RectTransform[] list) {
		list = swipeMenuOptions;
		for (int i = 0; i < list.Length; ++i) {
			if (list[i] == lastChildActive.transform) {
				return i;
			}
		}
		Debug.LogError("Error! Couldn't find lastChildActive on " + name);
		return -1;
	}

	public void SelectedEffect() {
		// Invokes only effect, not onUntouch, and closes nothing.
		lastChildActive.effect.Invoke();
	}

	protected void OnTouchDown() {
		if (!enabled) return;

		if (parent) {
			parent.EnteredChild(this);
		}
		
		TurnOn();
	}
	protected void OnTouchUpInside() {
		// Only a node with persistent effect listeners closes itself and its ancestors on release;
		// a node without them stays open.
		if (HasEffect()) {
		 	CloseEverything();
		}
	}
	protected void OnTouchUpInsideAfterLeft() {
		if (cancelEffectIfUntouchInsideAfterLeaving) {
			lastChildActive = null;
		}
		if (turnOffIfUntouchInsideAfterLeaving) {
			 TurnOff();
		}
	}
	protected void OnTouchUpOutside() {
		// Releasing outside closes this node and each ancestor, and a root that is on fires its
		// recorded selection.
		CloseEverything();
	}
	protected bool CanHover() {
		return false;
	}
	protected void OnHoverMouse() {
		Debug.LogWarning("Hovering mouse on " + name);
		if (parent) {
			parent.EnteredChild(this);
		}
		TurnOn();
	}
	protected void OnTouchEnter() {
		Debug.LogWarning("Entering touching on " + name);
		if (parent) {
			parent.EnteredChild(this);
		}
		TurnOn();
	}

	protected void CloseEverything() {
		TurnOff();
		if (parent) {
			parent.CloseEverything();
		}
	}

	/// <summary>
	/// Runs on each ancestor in turn, passing the originally entered node upward; each ancestor
	/// turns off all its other descendants, but only the root stores menu as its selection.
	/// </summary>
	protected void EnteredChild (HUDSwipeSwitchable menu) {
		// Turn off all others touchy menu options
		for (int i = 0; i < children.Length; i++) {
			if (children[i] == menu || children[i] == this) {
				continue;
			}
			children[i].TurnOff();
		}

		// Set the choosen one
		SetLastChildActive(menu);	

		if (parent != null) {
			parent.EnteredChild(menu);
		}
	}

	protected void LeftChild (HUDSwipeSwitchable menu) {
		UnsetLastChildActive(menu);
	}

	protected void SetLastChildActive (HUDSwipeSwitchable child) {
		if (parent == null) {
			lastChildActive = child;
		}
	}

	/// <summary>
	/// Clears the selection on this node and on each ancestor whose selection is child.
	/// </summary>
	protected void UnsetLastChildActive (HUDSwipeSwitchable child) {
		if (lastChildActive == child) {
			lastChildActive = null;
		}
		if (parent != null) {
			parent.UnsetLastChildActive(child);
		}
	}

	public virtual void SetInteractable (bool set) {
		// Disabling also closes the node; enabling does not open it.
		interactable = set;
		if (!interactable) {
			TurnOff();
		}
	}
	#endregion

	#region Actual Visible Interactivity
	/* -------------------------------------------------- 
	 * ACTUAL VISIBLE INTERACTIVITY
	 * --------------------------------------------------
	 */
	public override void TurnOff ()
	{
		// The selection is cleared before its events fire, so a handler that turns this node off
		// again finds nothing to fire; effects fire only on an on-to-off change.
		if (IsOn() && lastChildActive != null) {
			var effect = lastChildActive;
			UnsetLastChildActive(lastChildActive);
			effect.effect.Invoke();
			effect.onUntouch.Invoke();
		}

		base.TurnOff();

		// children stays null until Awake has run.
		if (children != null) {
			for (int i = 0; i < children.Length; i++) {
				if (children[i] != null && children[i] != this) {
					children[i].TurnOff();
				}
			}
		}
	}

	public override void TurnOn ()
	{
		// A node that is already on passes this check even when not interactable.
		if (!IsOn() && !interactable) {
			return;
		}

		if (player != null && onlyUsableOnPlayerUnlocked && player.IsLocked()) {
			return;
		}

		base.TurnOn();

		// Opening a node closes every descendant node.
		if (children != null) {
			for (int i = 0; i < children.Length; i++) {
				if (children[i] != null && children[i] != this) {
					children[i].TurnOff();
				}
			}
		}
	}

	protected bool IsPointerInsideButton (Vector3 pointerPos) {
		return RectTransformUtility.RectangleContainsScreenPoint(rect, pointerPos);
	}

	#endregion

}
