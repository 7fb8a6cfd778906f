/*
 * Keeps the EventSystem selection consistent with the current input mode, using the
 * highest-priority DefaultObjectSelection that has registered. In Touch mode any selection is
 * cleared every frame. In MouseAndKeyboard mode the best default is selected whenever nothing is
 * selected or the selected object is inactive. Registering or removing a default, and changing the
 * input mode, each select the best default again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dandara.Input
{
    public class SelectionManager : PersistentSingleton<SelectionManager>
    {
        private List<DefaultObjectSelection> _defaultObjects = new List<DefaultObjectSelection>(3);

        private void OnEnable()
        {
            // The handler is hooked only if InputModeManager already exists when this component is
            // enabled; if it appears later, mode changes are not heard until the next enable.
            if (InputModeManager.instance)
                InputModeManager.instance.OnChangeInputMode += OnChangeInputMode;
        }

        private void OnDisable()
        {
            if (InputModeManager.instance)
                InputModeManager.instance.OnChangeInputMode -= OnChangeInputMode;
        }

        private void Update()
        {
            // if "desync" between custom selection (for MouseAndKeyboard) and touch screen input,
            // clear selections when touching.
            if (InputModeManager.instance != null && EventSystem.current != null)
            {
                if (InputModeManager.instance.Mode == InputModeManager.InputMode.Touch && EventSystem.current.currentSelectedGameObject != null)
                {
                    SelectObject(null);
                }

                if (InputModeManager.instance.Mode == InputModeManager.InputMode.MouseAndKeyboard)
                {
                    if (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
                    {
                        SelectCorrectObject();
                    }
                }
            }
        }

        private void OnChangeInputMode(InputModeManager.InputMode mode)
        {
            // With force off, an existing selection is kept after a mode change, and the default
            // is applied only when nothing is selected. In Touch mode the selection is still
            // cleared, because that branch always forces.
            SelectCorrectObject(false);
        }

        public void AddDefaultObject(DefaultObjectSelection obj)
        {
            _defaultObjects.Add(obj);
            SelectCorrectObject();
        }

        public void RemoveDefaultObject(DefaultObjectSelection obj)
        {
            _defaultObjects.Remove(obj);
            SelectCorrectObject();
        }

        public void SelectCorrectObject(bool force = true)
        {
            if (InputModeManager.instance.Mode != InputModeManager.InputMode.Touch)
            {
                DefaultObjectSelection obj = null;
                foreach (DefaultObjectSelection o in _defaultObjects)
                {
                    // The comparison is strict, so among equal priorities the one added earliest
                    // wins.
                    if (obj == null || o.priority > obj.priority)
                        obj = o;
                }
                if (obj != null)
                    SelectObject(obj.gameObject, force);
                else
                    SelectObject(null, force);
            }
            else
                SelectObject(null);
        }

        public void SelectObject(GameObject go, bool force = true)
        {
            if (EventSystem.current == null)
                return;

            // Without force, an existing selection is never replaced.
            if (EventSystem.current.currentSelectedGameObject == null || force)
            {
                EventSystem.current.SetSelectedGameObject(go);
                if (go != null)
                {
                    // Each ISelectHandler on the object is also called directly with null event
                    // data, so those handlers must cope with a null argument.
                    ISelectHandler[] handlers = go.GetComponents<ISelectHandler>();
                    foreach (ISelectHandler handler in handlers)
                        handler.OnSelect(null);
                }

                EventSystem.current.UpdateModules(); // force update EventSystem
            }
        }
    }
}
