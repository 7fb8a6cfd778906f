/*
 * Registers this object with the SelectionManager singleton as a default selection target and
 * unregisters it again, so selection has somewhere to fall back to. Registration follows Unity's
 * enable and disable callbacks. If a parent Switchable is found, it also follows that Switchable's
 * on and off events. The _added flag records whether registration actually happened, which stops
 * double adds and needless removals.
 */
using UnityEngine;

namespace Dandara.Input {
    /// <summary>
    /// Add it to places you will lose you focus (when buttons get deleted or collapsed).
    /// </summary>
    public class DefaultObjectSelection : MonoBehaviour {
        public int priority;
        private Switchable _s;
        /// <summary>
        /// Set only when a SelectionManager instance existed at the moment of the add or remove
        /// call.
        /// </summary>
        private bool _added = false;
        public bool checkForParentSwitchable = true;

        /// <summary>
        /// Unity runs Awake before the first OnEnable, so _s is already resolved when OnEnable
        /// checks it.
        /// </summary>
        public void Awake() {
            if(checkForParentSwitchable){
                _s = GetComponentInParent<Switchable>();
                if(_s != null) {
                    // The same enable and disable handlers serve the Switchable's events, so
                    // switching the parent off unregisters this object even though the component
                    // itself stays enabled.
                    _s.eventOff.AddListener(OnDisable);
                    _s.eventOn.AddListener(OnEnable);
                }
            }
        }

        private void OnEnable() {
            if(_added || !enabled || !gameObject.activeSelf) {
                return;
            }
            // With no parent Switchable this registers at once; otherwise it registers only when
            // IsOn(false) returns true.
            if(_s == null || _s.IsOn(false)) {
                AddToManager();
            }
        }

        private void OnDisable() {
            if(!_added) {
                return;
            }
            RemoveFromManager();
        }

        public void OnDestroy() {
            if(_s != null) {
                _s.eventOff.RemoveListener(OnDisable);
                _s.eventOn.RemoveListener(OnEnable);
            }
            // Called without checking _added; it still clears the flag if the manager exists.
            RemoveFromManager();
        }

        private void AddToManager() {
            if(PersistentSingleton<SelectionManager>.instance) {
                PersistentSingleton<SelectionManager>.instance.AddDefaultObject(this);
                _added = true;
            }
        }

        private void RemoveFromManager() {
            if(PersistentSingleton<SelectionManager>.instance) {
                PersistentSingleton<SelectionManager>.instance.RemoveDefaultObject(this);
                _added = false;
            }
        }
    }
}
