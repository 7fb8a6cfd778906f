/*
 * Drives a Rewired custom controller from code: callers set button states in a dictionary, and on
 * each Rewired input source update every stored state is written to the controller's buttons.
 * Start finds the player and the tagged controller, subscribes to the update event and stores
 * every button except None as released, so all fifteen entries exist before any press. PressButton
 * and ReleaseButton hold or clear a button, while SetInputOneFrame pulses it through a coroutine.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using System.Collections.Generic;

namespace Dandara.Input {
    public class FakeController : PersistentSingleton<FakeController> {
        public enum FakeButtonInput {
            None
            , Start
            , Select
            , A
            , X
            , B
            , Y
            , L1
            , R1
            , L3
            , R3
            , Up
            , Down
            , Left
            , Right
            , Back
        }
        public int playerID;
        private Player _player;
        private CustomController _controller;
        public string customControllerTag = "Fake";
        private Dictionary<FakeButtonInput, bool> buttonInputValues = new Dictionary<FakeButtonInput, bool>(20);

        private void Start() {
            _player = ReInput.players.GetPlayer(playerID);
            _controller = _player.controllers.GetControllerWithTag<CustomController>(customControllerTag);
            ReInput.InputSourceUpdateEvent += this.OnInputSourceUpdate;
            foreach(var input in System.Enum.GetValues(typeof(FakeButtonInput))) {
                if((FakeButtonInput) input != FakeButtonInput.None) {
                    ReleaseButton((FakeButtonInput) input);
                }
            }
        }

        public void SetInputOneFrame(FakeButtonInput input) {
            if(input != FakeButtonInput.None) {
                StartCoroutine(SetInputOneFrameCoroutine(input));
            }
        }

        /// <summary>
        /// Sets the button, waits one frame, then releases it, so the pulse also clears a button
        /// that PressButton was holding.
        /// </summary>
        IEnumerator SetInputOneFrameCoroutine(FakeButtonInput input) {
            buttonInputValues[input] = true;
            yield return null;
            ReleaseButton(input);
        }

        public void PressButton(FakeButtonInput input) {
            if(input != FakeButtonInput.None) {
                buttonInputValues[input] = true;
            }
        }

        public void ReleaseButton(FakeButtonInput input) {
            if(input != FakeButtonInput.None) {
                buttonInputValues[input] = false;
            }
        }

        private void OnInputSourceUpdate() {
            foreach(var mapping in buttonInputValues) {
                // Button indices are the enum value minus one because None has value 0 and is
                // never stored; for example A (value 3) writes button index 2.
                _controller.SetButtonValue((int) mapping.Key - 1, mapping.Value);
            }
        }
    }
}
