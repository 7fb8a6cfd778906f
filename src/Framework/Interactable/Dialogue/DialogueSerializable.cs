/*
 * Serializable dialogue: ordered lines plus the story events that must all be set before
 * DialogueController picks it.
 */
using System.Collections.Generic;

namespace DialogueSystem {
    [System.Serializable]
    public class Dialogue {
        public int order;
        public bool lockPlayerOnPlay;
        public StoryEvent[] requiredEvents;
        public List<DialogueLine> lines;

        /// <summary>
        /// An empty requiredEvents array passes.
        /// </summary>
        public bool CheckEvents() {
            for(int i = 0; i < requiredEvents.Length; i++) {
                if(PersistentSingleton<StoryManager>.instance.GetEvent(requiredEvents[i]) == false) {
                    return false;
                }
            }
            return true;
        }
    }
}
