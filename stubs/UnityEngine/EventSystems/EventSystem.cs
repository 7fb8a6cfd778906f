// Stand-in for UnityEngine.EventSystems.EventSystem: the current selection, plus the input module's part (submit/cancel/move, pointers).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        static EventSystem() { PlayerLoop.reset += () => m_EventSystems.Clear(); }

        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
            // An EventSystem that is not enabled, and so not in the list, is ignored here without
            // a message, while Unity logs an error for it.
            set
            {
                int index = m_EventSystems.IndexOf(value);
                if (index < 0) return;
                m_EventSystems.RemoveAt(index);
                m_EventSystems.Insert(0, value);
            }
        }

        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private readonly Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();
        private readonly HashSet<int> m_Pressed = new HashSet<int>();

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        protected override void Awake()
        {
            m_CurrentSelected = null;
            m_SelectionGuard = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        // The input modules are the input stand-in's part (see Submit/Cancel/Move/Pointer*): nothing to collect here.
        public void UpdateModules() { }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId)
        {
            return m_Pointers.TryGetValue(pointerId, out PointerEventData data) && data.pointerEnter != null;
        }

        public override string ToString() { return "<b>Selected:</b>" + m_CurrentSelected; }

        #region stand-in input module
        // Stand-in only: the submit button, sent to the selected object as StandaloneInputModule does; true if a handler got it.
        public bool Submit() { return SendToSelected(ExecuteEvents.submitHandler); }

        // Stand-in only: the cancel button, sent to the selected object; true if a handler got it.
        public bool Cancel() { return SendToSelected(ExecuteEvents.cancelHandler); }

        // Stand-in only: a navigation move sent to the selected object (a Selectable follows its navigation and selects the target); true if handled.
        public bool Move(MoveDirection direction)
        {
            if (!m_sendNavigationEvents || direction == MoveDirection.None) return false;
            var data = new AxisEventData(this) { moveDir = direction, moveVector = MoveVector(direction) };
            return ExecuteEvents.Execute(m_CurrentSelected, data, ExecuteEvents.moveHandler);
        }

        private bool SendToSelected<T>(ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (!m_sendNavigationEvents || m_CurrentSelected == null) return false;
            return ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), functor);
        }

        private static Vector2 MoveVector(MoveDirection d)
        {
            switch (d)
            {
                case MoveDirection.Left: return Vector2.left;
                case MoveDirection.Right: return Vector2.right;
                case MoveDirection.Up: return Vector2.up;
                default: return Vector2.down;
            }
        }

        // Stand-in only: a tap on the object (enter, down, up, click, exit), as a touch on its centre.
        public void Click(GameObject target)
        {
            if (target == null) return;
            Vector2 centre = target.transform is RectTransform rt ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)target.transform.position;
            Press(target, centre, 0, PointerEventData.InputButton.Left);
            Release(target, centre, 0);
        }

        // Stand-in only: a pointer (mouse -1, -2, -3 or touch 0..) goes down at a screen point, over the topmost UI graphic there.
        public void PointerDown(Vector2 position, int pointerId = -1, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            Press(RaycastAt(position), position, pointerId, button);
        }

        // Stand-in only: the pointer moves (hover enter/exit, drags).
        public void PointerMove(Vector2 position, int pointerId = -1) { MovePointer(RaycastAt(position), position, pointerId); }

        // Stand-in only: the pointer is released (up, click, drop, end drag; a touch then leaves).
        public void PointerUp(Vector2 position, int pointerId = -1) { Release(RaycastAt(position), position, pointerId); }

        // Stand-in only: the topmost raycast-target Graphic under a screen point (overlay canvases: world units are pixels).
        public GameObject RaycastAt(Vector2 position)
        {
            Graphic best = null;
            List<int> bestOrder = null;
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !CanvasGroup.BlocksRaycasts(g.gameObject)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, position)) continue;
                List<int> order = DrawOrder(g.transform);
                if (best == null || Compare(order, bestOrder) > 0) { best = g; bestOrder = order; }
            }
            return best == null ? null : best.gameObject;
        }

        /// <summary>
        /// Draw order here is a list compared by Compare: the root Canvas's sortingOrder, then the
        /// root's instance id, then sibling indices from the top down, so a later sibling or a
        /// child beats what it shares a prefix with; e.g. [0, id, 1, 2] beats [0, id, 1]. Sorting
        /// layers, nested canvases and graphic depth play no part, unlike Unity's GraphicRaycaster
        /// and raycast sort.
        /// </summary>
        private static List<int> DrawOrder(Transform t)
        {
            var path = new List<int>();
            for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            Canvas canvas = t.GetComponent<Canvas>();
            path.Insert(0, t.gameObject.GetInstanceID());
            path.Insert(0, canvas == null ? 0 : canvas.sortingOrder);
            return path;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        private PointerEventData GetPointer(int id, Vector2 position)
        {
            if (!m_Pointers.TryGetValue(id, out PointerEventData data))
                m_Pointers[id] = data = new PointerEventData(this) { pointerId = id, position = position };
            data.Reset();
            data.delta = position - data.position;
            data.position = position;
            return data;
        }

        private void Press(GameObject over, Vector2 position, int id, PointerEventData.InputButton button)
        {
            PointerEventData data = GetPointer(id, position);
            data.button = button;
            UpdateHover(data, over);
            m_Pressed.Add(id);
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = position;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != m_CurrentSelected) SetSelectedGameObject(null, data);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            if (pressed != null && pressed == data.lastPress && time - data.clickTime < 0.3f) data.clickCount++;
            else data.clickCount = 1;
            data.clickTime = time;
            data.pointerPress = pressed;
            data.rawPointerPress = over;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        private void MovePointer(GameObject over, Vector2 position, int id)
        {
            PointerEventData data = GetPointer(id, position);
            UpdateHover(data, over);
            if (!m_Pressed.Contains(id) || data.pointerDrag == null) return;
            if (!data.dragging && (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= (float)m_DragThreshold * m_DragThreshold))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        private void Release(GameObject over, Vector2 position, int id)
        {
            PointerEventData data = GetPointer(id, position);
            if (data.delta.sqrMagnitude > 0f) MovePointer(over, position, id);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
            m_Pressed.Remove(id);
            if (id >= 0)
            {
                UpdateHover(data, null);
                m_Pointers.Remove(id);
            }
        }

        private static void UpdateHover(PointerEventData data, GameObject enter)
        {
            if (enter == null || data.pointerEnter == null)
            {
                foreach (GameObject g in data.hovered.ToArray()) ExecuteEvents.Execute(g, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (enter == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == enter) return;
            Transform common = null;
            if (data.pointerEnter != null)
                for (Transform t = enter.transform; t != null && common == null; t = t.parent)
                    if (data.pointerEnter.transform.IsChildOf(t)) common = t;
            if (data.pointerEnter != null)
                for (Transform t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            data.pointerEnter = enter;
            for (Transform t = enter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
        #endregion
    }
}
