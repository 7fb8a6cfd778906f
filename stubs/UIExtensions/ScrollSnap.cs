// Stand-in for the Unity UI Extensions scroll snap (ScrollSnapBase, HorizontalScrollSnap, VerticalScrollSnap): pages are the container's children, one shown at a time.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnapBase : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class SelectionChangeStartEvent : UnityEvent { }
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        [Serializable] public class SelectionChangeEndEvent : UnityEvent<int> { }

        // The plugin keeps it internal; src, another assembly here, reads it, so it is public.
        public RectTransform _screensContainer;

        public int StartingScreen = 0;
        public float transitionSpeed = 7.5f;
        public bool UseFastSwipe = false;
        public int FastSwipeThreshold = 100;
        public bool RestartOnEnable = false;
        public GameObject NextButton;
        public GameObject PrevButton;
        public GameObject[] ChildObjects = new GameObject[0];
        public SelectionChangeStartEvent OnSelectionChangeStartEvent = new SelectionChangeStartEvent();
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        protected ScrollRect _scroll_rect;
        protected int _screens;
        protected float _childSize;
        protected bool _lerp;
        protected Vector2 _lerp_target;
        private int _currentPage;
        private bool _started;
        private Vector2 _dragStart;
        private Vector2 _lastReported = new Vector2(float.NaN, float.NaN);

        protected virtual bool IsVertical { get { return false; } }

        public int CurrentPage
        {
            get { return _currentPage; }
            internal set
            {
                if (value == _currentPage) return;
                _currentPage = value;
                OnSelectionPageChangedEvent.Invoke(value);
            }
        }

        protected override void Awake()
        {
            _started = _lerp = false;
            _screens = 0;
            _lastReported = new Vector2(float.NaN, float.NaN);
            _scroll_rect = GetComponent<ScrollRect>();
            if (_scroll_rect != null)
            {
                if (_screensContainer == null) _screensContainer = _scroll_rect.content;
                else if (_scroll_rect.content == null) _scroll_rect.content = _screensContainer;
                if (IsVertical) _scroll_rect.horizontal = false; else _scroll_rect.vertical = false;
            }
            if (_screensContainer == null && transform.childCount > 0) _screensContainer = transform.GetChild(0) as RectTransform;
            Button next = NextButton != null ? NextButton.GetComponent<Button>() : null;
            if (next != null) next.onClick.AddListener(NextScreen);
            Button prev = PrevButton != null ? PrevButton.GetComponent<Button>() : null;
            if (prev != null) prev.onClick.AddListener(PreviousScreen);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_screensContainer == null) return;
            bool restart = !_started || RestartOnEnable;
            _started = true;
            Rebuild(restart);
        }

        // Pages are the container's children, laid out one view apart along the axis; the starting screen shows when pages first appear.
        private void Rebuild(bool restart)
        {
            bool wasEmpty = _screens == 0;
            int count = _screensContainer.childCount;
            ChildObjects = new GameObject[count];
            for (int i = 0; i < count; i++) ChildObjects[i] = _screensContainer.GetChild(i).gameObject;
            _screens = count;
            RectTransform view = _scroll_rect != null && _scroll_rect.viewport != null ? _scroll_rect.viewport : transform as RectTransform;
            Vector2 viewSize = view != null ? view.rect.size : Vector2.zero;
            _childSize = IsVertical ? viewSize.y : viewSize.x;
            for (int i = 0; i < count; i++)
            {
                RectTransform page = ChildObjects[i].transform as RectTransform;
                Vector2 p = IsVertical ? new Vector2(0f, -i * _childSize) : new Vector2(i * _childSize, 0f);
                if (page != null) page.anchoredPosition = p; else ChildObjects[i].transform.localPosition = p;
                ChildObjects[i].SendMessage("SetPageNumber", i, SendMessageOptions.DontRequireReceiver);
            }
            if (count > 0)
            {
                _screensContainer.sizeDelta = IsVertical ? new Vector2(viewSize.x, _childSize * count) : new Vector2(_childSize * count, viewSize.y);
                _screensContainer.pivot = IsVertical ? new Vector2(0.5f, 1f - 0.5f / count) : new Vector2(0.5f / count, 0.5f);
            }
            int page0 = restart || (wasEmpty && count > 0) ? StartingScreen : _currentPage;
            page0 = count == 0 ? 0 : Mathf.Clamp(page0, 0, count - 1);
            _lerp = false;
            CurrentPage = page0;
            if (count > 0) SetContainerPosition(PagePosition(page0));
        }

        private Vector2 ViewCentre()
        {
            RectTransform parent = _screensContainer.parent as RectTransform;
            return parent != null ? parent.rect.center : Vector2.zero;
        }

        private Vector2 PagePosition(int page)
        {
            Vector2 centre = ViewCentre(), pos = _screensContainer.anchoredPosition;
            return IsVertical ? new Vector2(pos.x, centre.y + page * _childSize) : new Vector2(centre.x - page * _childSize, pos.y);
        }

        protected int GetPageforPosition(Vector2 pos)
        {
            if (_screens == 0 || _childSize <= 0f) return 0;
            Vector2 centre = ViewCentre();
            float p = IsVertical ? (pos.y - centre.y) / _childSize : (centre.x - pos.x) / _childSize;
            return Mathf.Clamp(Mathf.RoundToInt(p), 0, _screens - 1);
        }

        private void SetContainerPosition(Vector2 p)
        {
            _screensContainer.anchoredPosition = p;
            if (_scroll_rect != null) _scroll_rect.StopMovement();
        }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= _screens) return;
            _lerp = true;
            CurrentPage = screenIndex;
            _lerp_target = PagePosition(screenIndex);
            if (_scroll_rect != null) _scroll_rect.StopMovement();
            OnSelectionChangeStartEvent.Invoke();
        }

        public void NextScreen() { if (_currentPage < _screens - 1) GoToScreen(_currentPage + 1); }
        public void PreviousScreen() { if (_currentPage > 0) GoToScreen(_currentPage - 1); }

        protected virtual void Update()
        {
            if (_screensContainer == null) return;
            if (_screensContainer.childCount != _screens) Rebuild(false);
            if (_lerp)
            {
                Vector2 pos = Vector2.Lerp(_screensContainer.anchoredPosition, _lerp_target, transitionSpeed * Time.unscaledDeltaTime);
                if (Vector2.Distance(pos, _lerp_target) < 0.25f)
                {
                    pos = _lerp_target;
                    _lerp = false;
                }
                SetContainerPosition(pos);
                if (!_lerp) OnSelectionChangeEndEvent.Invoke(_currentPage);
            }
            ReportDistances();
        }

        // Each page hears how far (in pages, 0..1) it is from the centre of the view, for its own fading and sizing.
        private void ReportDistances()
        {
            Vector2 pos = _screensContainer.anchoredPosition;
            if (pos == _lastReported || _childSize <= 0f) return;
            _lastReported = pos;
            Vector2 centre = ViewCentre();
            for (int i = 0; i < ChildObjects.Length; i++)
            {
                if (ChildObjects[i] == null) continue;
                float along = IsVertical ? pos.y - i * _childSize - centre.y : pos.x + i * _childSize - centre.x;
                ChildObjects[i].SendMessage("UpdateBasedOnDistance", Mathf.Clamp01(Mathf.Abs(along) / _childSize), SendMessageOptions.DontRequireReceiver);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            _lerp = false;
            _dragStart = _screensContainer != null ? _screensContainer.anchoredPosition : Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (_screensContainer != null) CurrentPage = GetPageforPosition(_screensContainer.anchoredPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (_screensContainer == null) return;
            Vector2 moved = _screensContainer.anchoredPosition - _dragStart;
            float distance = IsVertical ? moved.y : -moved.x;
            int start = GetPageforPosition(_dragStart);
            if (UseFastSwipe && Mathf.Abs(distance) > FastSwipeThreshold)
                GoToScreen(Mathf.Clamp(start + (distance > 0f ? 1 : -1), 0, _screens - 1));
            else GoToScreen(GetPageforPosition(_screensContainer.anchoredPosition));
        }
    }

    public class HorizontalScrollSnap : ScrollSnapBase
    {
        protected override bool IsVertical { get { return false; } }
    }

    public class VerticalScrollSnap : ScrollSnapBase
    {
        protected override bool IsVertical { get { return true; } }
    }
}
