/*
 * Plays a list of dialogues line by line. Play picks the first dialogue whose required story
 * events are all set, optionally locks the player, selects the first line and enables the dialogue
 * input maps. Update then advances the current line each frame, fast-forwarding on the bound
 * button. It moves to the next line when the current one reports finished. Past the last line,
 * Finish disables those maps, unlocks the player, fires onFinish and hides every panel. On Start,
 * dialogues can also be gathered from child DialogueContainers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DialogueSystem {
    public class DialogueController : MonoBehaviour {
        /// <summary>
        /// Passed to SetMapsEnabled to switch the dialogue input maps on in Play and TryContinue
        /// and off in Finish.
        /// </summary>
        const int DIALOGUE_MAP_CATEGORY = 9;
        const int FAST_FORWARD_ACTION = 37;
        /// <summary>
        /// The same key is used to lock and unlock the player.
        /// </summary>
        const string DIALOGUE_LOCK_KEY = "dialogue";

        public List<Dialogue> dialogues;
        /// <summary>
        /// Index of the line Next will select; while playing it is one past the current line.
        /// </summary>
        int _nextLine = 0;
        bool _isPlaying = false;
        DialogueLine _currentLine;
        Dialogue _currentDialogue;

        #region Events
        public bool playOnStart = false;
        public DialogueGetRuntimeMode onStart;
        public UnityEvent onBeginDialogue;
        public UnityEvent onFinish;

        #endregion

        #region On Start
        DialogueContainer[] _childrenCache;

        private DialogueContainer[] ChildrenContainers {
            get {
                if(_childrenCache != null) {
                    return _childrenCache;
                }

                _childrenCache = GetComponentsInChildren<DialogueContainer>();
                return _childrenCache;
            }
        }

        void WhatToDoWithChildren(DialogueGetRuntimeMode mode) {
            switch(mode) {
                case DialogueGetRuntimeMode.GrabNothingFromChildren:
                    break;
                case DialogueGetRuntimeMode.OverrideWithChildren:
                    SetDialogueAsChildrenContainers();
                    break;
                case DialogueGetRuntimeMode.AddChildren:
                    AddDialogueFromChildrenContainers();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Children are gathered before playOnStart so their dialogues are candidates for the first
        /// Play.
        /// </summary>
        private void Start() {
            WhatToDoWithChildren(onStart);

            if(playOnStart) {
                Play();
            }
        }

        public bool IsPlaying() {
            return _isPlaying;
        }

        #region Main loop

        /// <summary>
        /// Does nothing while already playing. If no dialogue's events are met, nothing plays, but
        /// onBeginDialogue has already fired.
        /// </summary>
        public void Play() {
            if(IsPlaying()) {
                return;
            }


            if(onBeginDialogue != null)
                onBeginDialogue.Invoke();

            _currentDialogue = null;
            // List order sets priority: with A needing event X listed before B needing nothing, A
            // plays once X is set and B plays otherwise.
            foreach(var dialogue in dialogues) {
                if(dialogue.CheckEvents()) {
                    _currentDialogue = dialogue;
                    break;
                }
            }

            if(_currentDialogue == null) {
                return;
            }

            _nextLine = 0;
            _isPlaying = true;

            SetPlayerLock(_currentDialogue.lockPlayerOnPlay);

            // Next only selects and resets the first line; the line starts drawing on the next
            // Update. A dialogue with no lines finishes right here.
            Next();

            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, DIALOGUE_MAP_CATEGORY);
        }

        public void Finish() {
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, DIALOGUE_MAP_CATEGORY);
            SetPlayerLock(false);
            _isPlaying = false;
            onFinish.Invoke();
            PersistentSingleton<DialogueManager>.instance.HideAll();
        }

        public void Next() {
            if(_nextLine >= _currentDialogue.lines.Count) {
                Finish();
                return;
            }
            _currentLine = _currentDialogue.lines[_nextLine];
            // Reset is needed because a line keeps its progress from an earlier play.
            _currentLine.Reset();
            _nextLine++;
        }

        public void SetPlayerLock(bool lockPlayer) {
            if(lockPlayer) {               
                PersistentSingleton<GameManager>.instance.GetPlayer().Lock(DIALOGUE_LOCK_KEY, false, false);
            } else {
                PersistentSingleton<GameManager>.instance.GetPlayer().Unlock(DIALOGUE_LOCK_KEY);
            }
        }

        public void Update() {
            // Nothing advances while the game is paused or while a line waits for TryContinue.
            if(!IsPlaying() || _currentLine == null || PersistentSingleton<GameManager>.instance.IsPaused() || _currentLine.IsWaitingForContinue()) {
                return;
            }

            if(PersistentSingleton<GameManager>.instance.GetPlayer().RewiredPlayer.GetButtonDown(FAST_FORWARD_ACTION)) {
                _currentLine.FastForward();
            }
            // Fast-forward is applied before this frame's update, so a line that fast-forward
            // finishes moves on in the same frame.
            if(_currentLine.UpdateShow()) {
                Next();
            }
        }

        [Button]
        public void TryContinue() {
            // Acts only on a line in HideAndWaitForContinue mode; Continue clears the wait and
            // then fast-forwards the line.
            if(IsPlaying() && _currentLine != null && _currentLine.IsWaitingForContinue()) {
                PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, DIALOGUE_MAP_CATEGORY);
                _currentLine.Continue();
            }
        }

        #endregion

        [ContextMenu("Reorder!")]
        public void ReorderEvents() {
            dialogues.Sort((x, y) => x.order.CompareTo(y.order));

            foreach(var dialogue in dialogues) {
                dialogue.lines.Sort((x, y) => x.order.CompareTo(y.order));
            }
            
        }

        IEnumerable<Dialogue> GetDialogueFromChildrenContainers() {
            foreach(var container in ChildrenContainers) {
                yield return container.dialogue;
            }
        }

        [Button]
        public void AddDialogueFromChildrenContainers() {
            // Appended dialogues are numbered 0, 1, 2 and so on in child order, regardless of
            // dialogues already in the list.
            int order = 0;
            foreach(var dialogue in GetDialogueFromChildrenContainers()) {
                dialogue.order = order++;
                dialogues.Add(dialogue);
            }
        }

        [Button]
        void SetDialogueAsChildrenContainers() {
            // Drops any dialogues set in the inspector so that only the children's remain.
            dialogues.Clear();
            AddDialogueFromChildrenContainers();
        }
    }
}
