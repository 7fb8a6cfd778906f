// Stand-in for UnityEngine.UI's controls: Button, Toggle, ToggleGroup, Slider, Dropdown and InputField (real values, events and navigation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            float fadeTime = colors.fadeDuration, elapsed = 0f;
            while (elapsed < fadeTime)
            {
                elapsed += Time.unscaledDeltaTime;
                yield return null;
            }
            DoStateTransition(currentSelectionState, false);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                SetToggleGroup(value, true);
                PlayEffect(true);
            }
        }
        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup oldGroup = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != oldGroup && isOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback = true)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect(bool instant)
        {
            if (graphic == null) return;
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        /// <summary>
        /// This stub has no Start or OnEnable check. Unity's ToggleGroup turns one toggle on when
        /// switch-off is not allowed and none is on; here the group is left with every toggle off.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) throw new ArgumentException("Toggle " + toggle + " is not part of ToggleGroup " + this);
            foreach (Toggle t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }
        public virtual float value { get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        private int axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; } }
        private bool reverseValue { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }
        private float stepSize { get { return wholeNumbers ? 1f : (maxValue - minValue) * 0.1f; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
        }

        protected void Set(float input) { Set(input, true); }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) newValue = Mathf.Round(newValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        private bool MayDrag(PointerEventData eventData) { return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left; }

        /// <summary>
        /// The drag is measured across the slider's own rect. Unity uses the handle or fill
        /// container rect and keeps the offset at which the handle was grabbed. This stub has no
        /// fill, no handle and no visual update.
        /// </summary>
        private void UpdateDrag(PointerEventData eventData)
        {
            RectTransform clickRect = transform as RectTransform;
            if (clickRect == null || clickRect.rect.size[axis] <= 0f) return;
            RectTransformUtility.ScreenToLocal(clickRect, eventData.position, out Vector2 local);
            float n = Mathf.Clamp01((local[axis] - clickRect.rect.min[axis]) / clickRect.rect.size[axis]);
            normalizedValue = reverseValue ? 1f - n : n;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (axis == 0 && FindSelectableOnLeft() == null) Set(reverseValue ? value + stepSize : value - stepSize); else base.OnMove(eventData);
                    break;
                case MoveDirection.Right:
                    if (axis == 0 && FindSelectableOnRight() == null) Set(reverseValue ? value - stepSize : value + stepSize); else base.OnMove(eventData);
                    break;
                case MoveDirection.Up:
                    if (axis == 1 && FindSelectableOnUp() == null) Set(reverseValue ? value - stepSize : value + stepSize); else base.OnMove(eventData);
                    break;
                case MoveDirection.Down:
                    if (axis == 1 && FindSelectableOnDown() == null) Set(reverseValue ? value + stepSize : value - stepSize); else base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft() { return navigation.mode == Navigation.Mode.Automatic && axis == 0 ? null : base.FindSelectableOnLeft(); }
        public override Selectable FindSelectableOnRight() { return navigation.mode == Navigation.Mode.Automatic && axis == 0 ? null : base.FindSelectableOnRight(); }
        public override Selectable FindSelectableOnUp() { return navigation.mode == Navigation.Mode.Automatic && axis == 1 ? null : base.FindSelectableOnUp(); }
        public override Selectable FindSelectableOnDown() { return navigation.mode == Navigation.Mode.Automatic && axis == 1 ? null : base.FindSelectableOnDown(); }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        // One entry of the shown list: hovering selects it, cancel closes the list.
        protected internal class DropdownItem : MonoBehaviour, IPointerEnterHandler, ICancelHandler
        {
            public Dropdown dropdown;
            public Toggle toggle;
            public void OnPointerEnter(PointerEventData eventData) { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
            public void OnCancel(BaseEventData eventData) { if (dropdown != null) dropdown.Hide(); }
        }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private GameObject m_Dropdown;

        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_Dropdown = null;
            if (m_Template != null) m_Template.gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            DestroyList();
            base.OnDisable();
        }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { this.options.AddRange(options.Select(t => new OptionData(t))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { this.options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
        public virtual void OnCancel(BaseEventData eventData) { Hide(); }

        // Opens the list: one "Item i: text" child per option (a Toggle on for the current value), under "Dropdown List".
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            m_Dropdown = new GameObject("Dropdown List", typeof(RectTransform));
            m_Dropdown.transform.SetParent(transform, false);
            float height = (transform as RectTransform).rect.height;
            var items = new List<Toggle>();
            for (int i = 0; i < options.Count; i++)
            {
                var go = new GameObject("Item " + i + ": " + (options[i].text ?? ""), typeof(RectTransform));
                go.transform.SetParent(m_Dropdown.transform, false);
                go.transform.localPosition = new Vector3(0f, -(i + 1) * height, 0f);
                Text label = go.AddComponent<Text>();
                label.text = options[i].text ?? "";
                Toggle toggle = go.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                DropdownItem item = go.AddComponent<DropdownItem>();
                item.dropdown = this;
                item.toggle = toggle;
                int index = i;
                toggle.onValueChanged.AddListener(on => OnSelectItem(toggle, index));
                items.Add(toggle);
            }
            for (int i = 0; i < items.Count; i++)
            {
                Navigation nav = new Navigation { mode = Navigation.Mode.Explicit };
                nav.selectOnUp = i > 0 ? items[i - 1] : null;
                nav.selectOnDown = i < items.Count - 1 ? items[i + 1] : null;
                items[i].navigation = nav;
            }
            if (items.Count > 0 && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(items[Mathf.Clamp(m_Value, 0, items.Count - 1)].gameObject);
        }

        /// <summary>
        /// The list is destroyed at once. Unity fades it out first and destroys it after a short
        /// delay.
        /// </summary>
        public void Hide()
        {
            if (m_Dropdown == null) return;
            DestroyList();
            if (IsActive()) Select();
        }

        private void DestroyList()
        {
            if (m_Dropdown == null) return;
            GameObject list = m_Dropdown;
            m_Dropdown = null;
            list.SetActive(false);
            Destroy(list);
        }

        private void OnSelectItem(Toggle toggle, int index)
        {
            if (m_Dropdown == null) return;
            if (!toggle.isOn) toggle.isOn = true;
            value = index;
            Hide();
        }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool m_AllowInput;

        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_AllowInput; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_AllowInput = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        /// <summary>
        /// This stub sets focus at once and does not require a font. Unity defers activation to the
        /// next update. There is no keyboard entry here, so the text changes only through the text
        /// property.
        /// </summary>
        public void ActivateInputField()
        {
            if (m_TextComponent == null || !IsActive() || !IsInteractable()) return;
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        // Submit opens the field for typing; submitting again ends the edit, like the Enter key.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (isFocused) DeactivateInputField(); else ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }
}
