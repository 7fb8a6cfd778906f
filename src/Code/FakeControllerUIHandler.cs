/*
 * Turns UI events on the same object into fake controller input through the FakeController
 * singleton. Clicks, submit and cancel each send a one-frame pulse of their configured button.
 * Pointer down and up press and release onPointerInput, so that button stays held while the
 * pointer is down. A field left at None turns that route off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Dandara.Input {
    public class FakeControllerUIHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, ISubmitHandler, ICancelHandler {
        public FakeController.FakeButtonInput onClickInput;
        [Space()]
        public FakeController.FakeButtonInput onPointerInput;
        public FakeController.FakeButtonInput onSubmitInput;
        public FakeController.FakeButtonInput onCancelInput;
        private Button _button;

        /// <summary>
        /// The click listener is attached only when onClickInput is set at Start and the object has
        /// a Button; setting the field later attaches nothing.
        /// </summary>
        private void Start() {
            if(onClickInput != FakeController.FakeButtonInput.None) {
                _button = GetComponent<Button>();
                if(_button != null) {
                    _button.onClick.AddListener(OnClick);
                }
            }
        }

        private void OnClick() {
            if(onClickInput != FakeController.FakeButtonInput.None) {
                FakeController.instance.SetInputOneFrame(onClickInput);
            }
        }

        public void OnCancel(BaseEventData eventData) {
            if(onCancelInput != FakeController.FakeButtonInput.None) {
                FakeController.instance.SetInputOneFrame(onCancelInput);
            }
        }

        public void OnSubmit(BaseEventData eventData) {
            if(onSubmitInput != FakeController.FakeButtonInput.None) {
                FakeController.instance.SetInputOneFrame(onSubmitInput);
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            if(onPointerInput != FakeController.FakeButtonInput.None) {
                FakeController.instance.PressButton(onPointerInput);
            }
        }

        public void OnPointerUp(PointerEventData eventData) {
            if(onPointerInput != FakeController.FakeButtonInput.None) {
                FakeController.instance.ReleaseButton(onPointerInput);
            }
        }
    }
}
