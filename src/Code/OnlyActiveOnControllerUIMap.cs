/*
 * Turns its GameObject on or off whenever the input mode manager reports a controller UI map
 * change, depending on whether the current map ID appears in mapIds.
 */
using System.Linq;
using UnityEngine;

namespace Dandara.Input {
    public class OnlyActiveOnControllerUIMap : MonoBehaviour {
        private bool disableOnSelectedIDs = false;
        public InputModeManager.ControllerUIMapID[] mapIds;

        /// <summary>
        /// Subscribing in Awake rather than OnEnable keeps the handler registered while the object
        /// is inactive, so a later map change can reactivate it.
        /// </summary>
        void Awake() {
            if(PersistentSingleton<InputModeManager>.instance != null) {
                PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap += OnChangeControllerUIMap;
                // Applies the current map immediately instead of waiting for the next change.
                OnChangeControllerUIMap();
            }
        }

        void OnDestroy() {
            if(PersistentSingleton<InputModeManager>.instance != null) {
                PersistentSingleton<InputModeManager>.instance.OnChangeControllerUIMap -= OnChangeControllerUIMap;
            }
        }

        void OnChangeControllerUIMap() {
            // The flag inverts the rule: listed IDs hide the object instead of showing it.
            if(!disableOnSelectedIDs) {
                gameObject.SetActive(mapIds.Contains(PersistentSingleton<InputModeManager>.instance.CurrentUIMapID));
            } else {
                gameObject.SetActive(!mapIds.Contains(PersistentSingleton<InputModeManager>.instance.CurrentUIMapID));
            }
        }
    }
}
