/*
 * Runs a one-time cutscene whose animator pauses for player input. Start destroys the object at
 * once if its story event is already unlocked. Otherwise it subscribes to the next and skip
 * actions, clears the ready feedbacks, locks the player and enables map category 9.
 * SetReadyForNext freezes the animator and shows the ready state. Pressing next while ready
 * re-enables the animator and fires its Next trigger. Finish, reached by skip or directly, unlocks
 * the player, records the story event, invokes onFinish and destroys the object.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class FullScreenCutscene : MonoBehaviour {
    public StoryEvent storyEvent;
    public Animator animatorToControl;
    public Switchable[] isReadyFeedbacks;
    public UnityEvent onFinish;

    private bool _isReady;
    private PlayerController _player;

    public bool IsReady {
        get {
            return _isReady;
        }
        set {
            _isReady = value;
            foreach (var item in isReadyFeedbacks) {
                item.SwitchTo(value);
            }
        }
    }

    // Use this for initialization
    private void Start() {
        // With StoryEvent.None this check never destroys the object, so such a cutscene plays
        // every time.
        if (storyEvent != StoryEvent.None && PersistentSingleton<StoryManager>.instance != null && PersistentSingleton<StoryManager>.instance.GetEvent(storyEvent)) {
            Destroy(gameObject);
            return;
        }

        if (PersistentSingleton<GameManager>.instance != null) {
            _player = PersistentSingleton<GameManager>.instance.GetPlayer();
            _player.RewiredPlayer.AddInputEventDelegate(OnNextDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 37);
            _player.RewiredPlayer.AddInputEventDelegate(OnSkipDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 38);
        }

        _isReady = false;
        foreach (var item in isReadyFeedbacks) {
            // Feedbacks are set with SetState here, while later changes go through SwitchTo in the
            // IsReady setter.
            item.SetState(false);
        }

        if (_player != null) {
            _player.Lock("FullScreenCutscene", true, true);
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, 9);
        }
    }

    private void OnDestroy() {
        if (_player != null) {
            // Only the input delegates are dropped here. The player lock and the map category are
            // released in Finish.
            _player.RewiredPlayer.RemoveInputEventDelegate(OnNextDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 37);
            _player.RewiredPlayer.RemoveInputEventDelegate(OnSkipDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 38);
        }
    }

    [Button]
    public void Finish() {
        if(_player != null) {
            _player.Unlock("FullScreenCutscene");
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, 9);
        }
        if (PersistentSingleton<StoryManager>.instance) {
            PersistentSingleton<StoryManager>.instance.UnlockEvent(storyEvent);
        }
        onFinish.Invoke();
        Destroy(gameObject);
    }

    public void OnSkipDialoguePressed(InputActionEventData data) {
        Finish();
    }

    public void SetReadyForNext() {
        IsReady = true;
        if (animatorToControl != null) {
            animatorToControl.enabled = false;
        }
    }

    [Button]
    public void Next() {
        if (animatorToControl != null) {
            animatorToControl.enabled = true;
            animatorToControl.SetTrigger("Next");
        }
        IsReady = false;
    }

    public void OnNextDialoguePressed(InputActionEventData data) {
        NextIfReady();
    }

    [Button]
    public void NextIfReady() {
        if (_isReady) {
            Next();
        }
    }
}
