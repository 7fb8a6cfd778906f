/*
 * Attaches one dialogue line to a scene object, where a parent DialogueContainer collects it.
 */
using UnityEngine;

namespace DialogueSystem {
    public class DialogueLineContainer : MonoBehaviour {
        public DialogueLine line;
    }
}
