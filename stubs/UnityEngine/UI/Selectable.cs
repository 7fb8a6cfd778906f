// Stand-in for UnityEngine.UI.Selectable and its settings (Navigation, ColorBlock, SpriteState, AnimationTriggers): selection states and navigation.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        public static Navigation defaultNavigation { get { return new Navigation { m_Mode = Mode.Automatic }; } }

        public bool Equals(Navigation other)
        {
            return mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown
                && selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
        }
    }

    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] private Color m_NormalColor, m_HighlightedColor, m_PressedColor, m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier, m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = Color.white,
                    m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    m_PressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
                    m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
                    m_ColorMultiplier = 1f,
                    m_FadeDuration = 0.1f
                };
            }
        }

        public bool Equals(ColorBlock other)
        {
            return normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor
                && disabledColor == other.disabledColor && colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
        }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_HighlightedSprite, m_PressedSprite, m_DisabledSprite;

        public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
        public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
        public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
    }

    [Serializable]
    public class AnimationTriggers
    {
        [SerializeField] private string m_NormalTrigger = "Normal", m_HighlightedTrigger = "Highlighted", m_PressedTrigger = "Pressed", m_DisabledTrigger = "Disabled";

        public string normalTrigger { get { return m_NormalTrigger; } set { m_NormalTrigger = value; } }
        public string highlightedTrigger { get { return m_HighlightedTrigger; } set { m_HighlightedTrigger = value; } }
        public string pressedTrigger { get { return m_PressedTrigger; } set { m_PressedTrigger = value; } }
        public string disabledTrigger { get { return m_DisabledTrigger; } set { m_DisabledTrigger = value; } }
    }

    [DisallowMultipleComponent]
    [SelectionBase]
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }

        private static readonly List<Selectable> s_List = new List<Selectable>();

        static Selectable() { PlayerLoop.reset += () => s_List.Clear(); }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        private SelectionState m_CurrentSelectionState;
        private bool isPointerInside, isPointerDown, hasSelection;

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; OnSetProperty(); } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; OnSetProperty(); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }
        protected SelectionState currentSelectionState { get { return m_CurrentSelectionState; } }

        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllowsInteraction(gameObject); }

        protected override void Awake()
        {
            isPointerInside = isPointerDown = hasSelection = false;
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_List.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) hasSelection = true;
            m_CurrentSelectionState = hasSelection ? SelectionState.Highlighted : SelectionState.Normal;
            InternalEvaluateAndTransitionToSelectionState(true);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            InstantClearState();
            base.OnDisable();
        }

        protected override void OnCanvasGroupChanged() { OnSetProperty(); }

        private void OnSetProperty() { if (isActiveAndEnabled) InternalEvaluateAndTransitionToSelectionState(false); }

        protected virtual void InstantClearState()
        {
            isPointerInside = isPointerDown = hasSelection = false;
            switch (m_Transition)
            {
                case Transition.ColorTint: StartColorTween(Color.white, true); break;
                case Transition.SpriteSwap: DoSpriteSwap(null); break;
                case Transition.Animation: TriggerAnimation(m_AnimationTriggers.normalTrigger); break;
            }
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            Color tint;
            Sprite sprite;
            string trigger;
            switch (state)
            {
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; sprite = m_SpriteState.highlightedSprite; trigger = m_AnimationTriggers.highlightedTrigger; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; sprite = m_SpriteState.pressedSprite; trigger = m_AnimationTriggers.pressedTrigger; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; sprite = m_SpriteState.disabledSprite; trigger = m_AnimationTriggers.disabledTrigger; break;
                default: tint = m_Colors.normalColor; sprite = null; trigger = m_AnimationTriggers.normalTrigger; break;
            }
            if (!gameObject.activeInHierarchy) return;
            switch (m_Transition)
            {
                case Transition.ColorTint: StartColorTween(tint * m_Colors.colorMultiplier, instant); break;
                case Transition.SpriteSwap: DoSpriteSwap(sprite); break;
                case Transition.Animation: TriggerAnimation(trigger); break;
            }
        }

        private void StartColorTween(Color target, bool instant)
        {
            if (m_TargetGraphic == null) return;
            m_TargetGraphic.CrossFadeColor(target, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        private void DoSpriteSwap(Sprite sprite)
        {
            if (image == null) return;
            image.overrideSprite = sprite;
        }

        // The Animator belongs to another stand-in: its triggers are set by name, as the inspector's Animation transition does.
        private void TriggerAnimation(string trigger)
        {
            Component animator = GetComponent("Animator");
            // This only checks that a component named Animator is present and active and that the
            // trigger name is not empty. Unity also skips the triggers when the Animator has no
            // controller bound, but this stub does not. If the Animator here has no ResetTrigger
            // or SetTrigger method taking a string, that call is quietly skipped.
            if (animator == null || !(animator is Behaviour b && b.isActiveAndEnabled) || string.IsNullOrEmpty(trigger)) return;
            MethodInfo reset = animator.GetType().GetMethod("ResetTrigger", new[] { typeof(string) });
            MethodInfo set = animator.GetType().GetMethod("SetTrigger", new[] { typeof(string) });
            if (reset != null)
                foreach (string t in new[] { m_AnimationTriggers.normalTrigger, m_AnimationTriggers.highlightedTrigger, m_AnimationTriggers.pressedTrigger, m_AnimationTriggers.disabledTrigger })
                    reset.Invoke(animator, new object[] { t });
            if (set != null) set.Invoke(animator, new object[] { trigger });
        }

        protected bool IsHighlighted(BaseEventData eventData)
        {
            if (!IsActive() || IsPressed()) return false;
            bool selected = hasSelection;
            if (eventData is PointerEventData pointer)
                selected |= (isPointerDown && !isPointerInside && pointer.pointerPress == gameObject)
                    || (!isPointerDown && isPointerInside && pointer.pointerPress == gameObject)
                    || (!isPointerDown && isPointerInside && pointer.pointerPress == null);
            else selected |= isPointerInside;
            return selected;
        }

        protected bool IsPressed() { return IsActive() && isPointerInside && isPointerDown; }

        protected void UpdateSelectionState(BaseEventData eventData)
        {
            if (IsPressed()) m_CurrentSelectionState = SelectionState.Pressed;
            else if (IsHighlighted(eventData)) m_CurrentSelectionState = SelectionState.Highlighted;
            else m_CurrentSelectionState = SelectionState.Normal;
        }

        private void EvaluateAndTransitionToSelectionState(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            UpdateSelectionState(eventData);
            InternalEvaluateAndTransitionToSelectionState(false);
        }

        private void InternalEvaluateAndTransitionToSelectionState(bool instant)
        {
            SelectionState state = m_CurrentSelectionState;
            if (IsActive() && !IsInteractable()) state = SelectionState.Disabled;
            DoStateTransition(state, instant);
        }

        #region navigation
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
            float bestScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (Selectable sel in s_List.ToArray())
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                RectTransform selRect = sel.transform as RectTransform;
                Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                Vector3 toSel = sel.transform.TransformPoint(selCenter) - pos;
                float dot = Vector3.Dot(dir, toSel);
                if (dot <= 0f) continue;
                float score = dot / toSel.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = sel; }
            }
            return best;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null) return Vector3.zero;
            if (dir != Vector2.zero) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            return rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        }
        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        }
        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }
        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }
        #endregion

        #region events
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        #endregion
    }
}
