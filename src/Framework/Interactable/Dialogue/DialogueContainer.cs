/*
 * Builds one Dialogue from line components placed as children of this object. On Awake, depending
 * on onAwake, it leaves the dialogue as is, replaces its lines with the children's, or appends the
 * children's lines. Appended lines are numbered by child order. The child list is looked up once
 * and cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DialogueSystem {
    public class DialogueContainer : MonoBehaviour {
        public Dialogue dialogue;
        DialogueLineContainer[] cache;

        [TranslationID]
        public string translationIDPrefix;

        /// <summary>
        /// Cached after the first read, so children added later are not picked up.
        /// </summary>
        private DialogueLineContainer[] Children {
            get {
                if(cache != null) {
                    return cache;
                }

                cache = GetComponentsInChildren<DialogueLineContainer>();
                return cache;
            }
        }

        public DialogueGetRuntimeMode onAwake = DialogueGetRuntimeMode.AddChildren;

        private void Awake() {
            OnRuntime(onAwake);
        }

        void OnRuntime(DialogueGetRuntimeMode type) {
            switch(type) {
                case DialogueGetRuntimeMode.GrabNothingFromChildren:
                    break;
                case DialogueGetRuntimeMode.OverrideWithChildren:
                    UseChildrenLines();
                    break;
                case DialogueGetRuntimeMode.AddChildren:
                    AddChildrenLines();
                    break;
            }
        }

        private IEnumerable<DialogueLine> GetChildrenLines() {
            foreach(var container in Children) {
                yield return container.line;
            }
        }

        [Button]
        private void AddChildrenLines() {
            // Children get order 0, 1, 2 and so on in hierarchy order, regardless of lines already
            // in the dialogue.
            int size = 0;

            if(dialogue == null) {
                dialogue = new Dialogue();
            }

            foreach(var lineContainer in GetChildrenLines()) {
                lineContainer.order = size++;
                dialogue.lines.Add(lineContainer);
            }
        }

        [Button]
        private void UseChildrenLines() {
            // Drops the existing lines so that only the children's lines remain.
            dialogue.lines.Clear();
            
            AddChildrenLines();
        }

        [Button]
        public void MakeNewChildrenFromPrefix() {
        }

        List<string> GetAllKeys() {
            List<string> keys = null;


            return keys;
        }

        bool HasPrefix(string key) {
            return key.StartsWith(translationIDPrefix);
        }
    }
}
