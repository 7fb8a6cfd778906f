/*
 * One on-screen dialogue box that shows and hides itself, fills in speaker name, portrait and
 * text, and toggles a skip arrow. Its on state waits for the appear animation. With an Animator,
 * IsOn turns true only when the animation event calls TurnedOnAnimationEvent; without one it is
 * true at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DialogueSystem {
    public class DialogueBox : MonoBehaviour {
        public Text dialogueText;
        public Text nameText;
        public Image speakerImg;
        public GameObject skipArrow;
        public Animator animator;

        /// <summary>
        /// False while hidden and while the appear animation is still running.
        /// </summary>
        private bool _isOn;

        /// <summary>
        /// Makes the dialogue box appear and starts writing the text
        /// </summary>
        public void Appear() {
            // Clears a skip arrow left over from the previous line before the box shows again.
            DisableSkipFeedback();
            gameObject.SetActive(true);
            _isOn = false;
            if(animator != null) {
                animator.SetBool("On", true);
            } else {
                _isOn = true;
            }
        }
        /// <summary>
        /// Hides the dialogue box
        /// </summary>
        public void Hide() {
            _isOn = false;
            Deactivate();
        }

        public void Deactivate() {
            _isOn = false;
            gameObject.SetActive(false);
        }
        
        public void TurnedOnAnimationEvent() {
            _isOn = true;
        }

        public bool IsOn() {
            return _isOn;
        }

        /// <summary>
        /// A null sprite hides the portrait instead of keeping the previous one visible.
        /// </summary>
        public void ChangeImage(Sprite newImage) {
            if(speakerImg != null && newImage != null) {
                speakerImg.sprite = newImage;
                speakerImg.enabled = true;
            } else if(speakerImg != null) {
                speakerImg.enabled = false;
            }
        }

        public void SetName(string name) {
            if(nameText != null) {
                nameText.text = name;
            }
        }

        public void SetText(string str) {
            dialogueText.text = str;
        }

        /// <summary>
        /// Appends one character, so the text grows letter by letter from whatever SetText last
        /// wrote.
        /// </summary>
        public void AddLetter(char letter) {
            dialogueText.text += letter;
        }

        #region Dialogue Skip
        public void EnableSkipFeedback() {
            if(skipArrow != null && !skipArrow.activeSelf) {
                skipArrow.SetActive(true);
            }
        }

        public void DisableSkipFeedback() {
            if(skipArrow != null && skipArrow.activeSelf) {
                skipArrow.SetActive(false);
            }
        }
        #endregion

    }
}
