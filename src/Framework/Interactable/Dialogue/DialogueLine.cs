/*
 * One step of a dialogue, run as a small state machine that DialogueController drives. On its
 * first UpdateShow it starts: it unlocks a story event and takes a panel from DialogueManager.
 * Then, by mode, it shows translated text with the speaker's name and portrait, hides panels, or
 * hides everything and waits for TryContinue. In Dialogue mode, later updates reveal one letter at
 * a time, holding longer after punctuation and playing the speaker's sound every few letters. Once
 * the text is out, the line either counts down nextLineDelay or shows skip feedback until
 * FastForward. Reset must run before each play.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace DialogueSystem {
    [System.Serializable]
    public class DialogueLine {
        public int order;
        public StoryEvent unlockStoryEvent;
        /// <summary>
        /// Seconds to wait after the text is out before finishing on its own; used only when
        /// waitsForSkip is false.
        /// </summary>
        public float nextLineDelay;

        public DialogueLineMode mode;
        public DialoguePanelID panelID;
        public DialogueSide panelSide;
        public TalkSpeed talkSpeed;

        [TranslationID]
        public string textID;
        private string text;

        public UnityEvent onBegin;
        public bool canSkip = true;
        /// <summary>
        /// When true, the line does not finish by itself once shown; only FastForward ends it.
        /// </summary>
        public bool waitsForSkip = true;

        ///<summary>
        /// Is the panel visible?
        ///</summary>
        public bool panelVisible;

        public DialogueCharacter character;
        public int spriteID = 0;
        float _letterDelay;
        int _nextLetter = 0;

        /// <summary>
        /// Multipliers on the letter delay after each character. At 0.035 s per letter, a '.' holds
        /// about 0.35 s before the next letter.
        /// </summary>
        private static readonly Dictionary<char, float> PONCTUATION = new Dictionary<char, float>() {
            {'.', 10f},
            {',', 5f},
            {':', 7f},
            {';', 7f},
            {'=', 7f},
            {'-', 7f},
            {'!', 10f},
            {'?', 10f},
            {'"', 1f}
        };

        private float _nextLineTimer;
        private float _nextLetterTimer;
        private bool _finished = false;
        private bool _started = false;
        private bool _waitingForContinue;

        private DialoguePanel _currentPanel;

        public string Text { get { return text; } }

        /// <summary>
        /// Recomputes the letter delay from talkSpeed and character, so changes to either apply
        /// from the next Reset. Clearing _started makes the next UpdateShow run Start.
        /// </summary>
        public void Reset() {
            _letterDelay = DialogueCharacter.FindTalkSpeed(talkSpeed, character);
            _nextLetter = 0;
            _nextLineTimer = nextLineDelay;
            _nextLetterTimer = _letterDelay;
            _finished = false;
            _started = false;
            _currentPanel = null;
            _waitingForContinue = false;
        }

        /// <summary>
        /// Guarded by _started so panel setup and event unlocks happen once per play; it calls
        /// Reset itself, so the timers restart here.
        /// </summary>
        private void Start() {
            if(_started) {
                return;
            }

            Reset();

            _started = true;
            Debug.Log("Starting dialogue " + order + " delay: " + nextLineDelay);

            PersistentSingleton<StoryManager>.instance.UnlockEvent(unlockStoryEvent);

            DialogueManager dialogueManager = PersistentSingleton<DialogueManager>.instance;
            _currentPanel = dialogueManager.GetDialoguePanel(panelID);

            // Copied from the manager each time the line starts.
            amountOfLettersToSound = dialogueManager.numberOfLettersToSound;

            switch(mode) {
                case DialogueLineMode.Dialogue:

                    // Whitespace after a newline is collapsed, so "a\n  b" becomes "a\nb". Since
                    // \s also matches newlines, blank lines collapse too.
                    text = ParseForMistakes(Translate.Get(textID));
                    // A zero delay (Instant) writes the full text at once and counts every letter
                    // as shown, so the reveal phase is skipped.
                    if(_letterDelay <= 0f) {
                        _currentPanel.SetText(text, panelSide);
                        _nextLetter = text.Length;
                    } else {
                        _currentPanel.SetText(string.Empty, panelSide);
                    }
                    _currentPanel.ChangeImage(character != null ? character.GetSprite(spriteID) : null, panelSide);
                    _currentPanel.SetName(character != null ? character.characterName : null, panelSide);
                    _currentPanel.Appear(panelSide);
                    if(character != null) {
                        PersistentSingleton<StoryManager>.instance.UnlockEvent(character.storyEvent);
                    }

                    break;
                case DialogueLineMode.HidePanel:
                    _currentPanel.Hide();
                    break;
                case DialogueLineMode.HideAll:
                    PersistentSingleton<DialogueManager>.instance.HideAll();
                    break;
                case DialogueLineMode.HideAndWaitForContinue:
                    PersistentSingleton<DialogueManager>.instance.HideAll();
                    // The line stays unfinished until Continue clears this flag.
                    _waitingForContinue = true;
                    break;
            }
            onBegin.Invoke();
        }

        /// <summary>
        /// Updates the line.
        /// </summary>
        /// <returns><c>true</c>, if the line is finished, <c>false</c> otherwise.</returns>

        int amountOfLetters = 0;
        /// <summary>
        /// amountOfLetters is not cleared by Reset, so the sound cadence carries over from earlier
        /// lines.
        /// </summary>
        int amountOfLettersToSound;

        /// <summary>
        /// Returns true once the line has finished; the controller then moves to the next line.
        /// </summary>
        public bool UpdateShow() {
            // Returns before Start and before any timer, so a waiting line stays frozen until
            // Continue.
            if(_waitingForContinue) {
                return _finished;
            }
            if(!_started) {
                Start();
            }

            if(_finished) {
                return _finished;
            }

            // Letters are held back until the panel reports its appear animation done.
            if(mode == DialogueLineMode.Dialogue && !_currentPanel.IsOn(panelSide)) {
                return _finished;
            }

            if(mode == DialogueLineMode.Dialogue && _nextLetter < text.Length) {
                _nextLetterTimer -= Time.deltaTime;
                if(_nextLetterTimer <= 0f) {
                    // The delay set here is the gap after this letter. In "Hi!!", the first '!' is
                    // followed by more punctuation, so it waits only the base delay; the last '!'
                    // waits 10 times the base delay.
                    if(text.Length > _nextLetter && PONCTUATION.ContainsKey(text[_nextLetter])) {
                        if(text.Length > _nextLetter + 1 && PONCTUATION.ContainsKey(text[_nextLetter + 1])) {
                            _nextLetterTimer = _letterDelay;
                        } else {
                            _nextLetterTimer = _letterDelay * PONCTUATION[text[_nextLetter]];
                        }
                    } else {
                        _nextLetterTimer = _letterDelay;
                    }

                    amountOfLetters++;
                    // With numberOfLettersToSound at 3, letters 3, 6, 9 and so on play the
                    // speaker's sound.
                    if(PersistentSingleton<Dandara.Audio.SoundFXManager>.instance != null
                        && character != null
                        && amountOfLetters % amountOfLettersToSound == 0)
                    {
                        PersistentSingleton<Dandara.Audio.SoundFXManager>.instance.PlaySound(character.dialogueSound);
                    }

                    _currentPanel.AddLetter(text[_nextLetter], panelSide);
                    _nextLetter++;
                }
            } else {
                // Reached when all letters are shown or the mode is not Dialogue: either count
                // down nextLineDelay, or keep showing skip feedback every frame until FastForward.
                if(!waitsForSkip) {
                    _nextLineTimer -= Time.deltaTime;
                    if(_nextLineTimer <= 0f) {
                        _finished = true;
                    }
                } else if(waitsForSkip) {

                    if(_currentPanel) {
                        _currentPanel.ShowSkipFeedback(panelSide);
                    }
                }
            }

            return _finished;
        }

        /// <summary>
        /// A first press reveals the whole text if canSkip is set; a later press finishes the line
        /// if canSkip or waitsForSkip is set. With both false, the line ends only through
        /// nextLineDelay.
        /// </summary>
        public void FastForward() {
            if(!_started || _waitingForContinue || !_currentPanel.IsOn(panelSide)) {
                return;
            }

            if(mode == DialogueLineMode.Dialogue && _nextLetter < text.Length) {
                if(canSkip) {
                    _currentPanel.SetText(text, panelSide);
                    _nextLetter = text.Length;
                }
            } else {
                if(canSkip || waitsForSkip) {
                    _finished = true;
                }
            }
        }

        static readonly Regex regularExpressionNewline = new Regex("\\n\\s+");

        string ParseForMistakes(string text) {
            return regularExpressionNewline.Replace(text, "\n");
        }

        /// <summary>
        /// The wait is cleared first because FastForward returns at once while it is set.
        /// </summary>
        public void Continue() {
            _waitingForContinue = false;
            FastForward();
        }

        public bool IsWaitingForContinue() {
            return _waitingForContinue;
        }
    }
}
