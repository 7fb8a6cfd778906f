/*
 * Shared, persistent access point to the three dialogue panels, the interact icon and the
 * letter-sound rate. Lines ask it for a panel by ID, and it hides any panel that would overlap
 * before handing one back.
 */
using UnityEngine;

namespace DialogueSystem {
    public class DialogueManager : PersistentSingleton<DialogueManager> {
        public DialoguePanel top;
        public DialoguePanel bottom;
        public DialoguePanel center;

        [Space(10)]
        public Texture2D icon;
        /// <summary>
        /// DialogueLine plays a sound on every Nth revealed letter with this value as N: 1 sounds
        /// every letter, 3 every third.
        /// </summary>
        public int numberOfLettersToSound = 1;

        public Texture2D GetInteractIcon() {
            return icon;
        }

        public void HideAll() {
            top.Hide();
            bottom.Hide();
            center.Hide();
        }

        /// <summary>
        /// Top and Bottom may show together, but Center excludes both. Asking for Center hides Top
        /// and Bottom, asking for either edge hides Center, and an unknown ID falls through to Top.
        /// </summary>
        public DialoguePanel GetDialoguePanel(DialoguePanelID panel) {
            switch(panel) {
                case DialoguePanelID.Bottom:
                    center.Hide();
                    return bottom;
                case DialoguePanelID.Center:
                    top.Hide();
                    bottom.Hide();
                    return center;
                default:
                case DialoguePanelID.Top:
                    center.Hide();
                    return top;
            }
        }
    }
}
