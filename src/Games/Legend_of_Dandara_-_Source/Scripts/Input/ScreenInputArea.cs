/*
 * Turns pointer presses, drags and taps on a UI graphic into polled virtual-stick values: a drag
 * vector scaled to 0–1, a held flag, and one-frame tap and release flags. Drag thresholds are
 * interpolated from the parent Canvas's diagonal, so a bigger canvas needs a longer drag. They are
 * recomputed on Awake, on enable and whenever the rect changes, and each recompute raises
 * OnScalesChange. Enabled instances with a non-empty areaID are kept in a static registry, so
 * other components can find an area by ID through GetArea and listen for registry changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Dandara.Input
{
    [RequireComponent(typeof(Graphic))]
    public class ScreenInputArea : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        // Events -------------------------------------------------------------
        public delegate void DelOnExistingScreenInputAreasChange();
        /// <summary>
        /// Raised after an area is added to or removed from the static registry, so listeners can
        /// look their area up again through GetArea.
        /// </summary>
        public static event DelOnExistingScreenInputAreasChange OnExistingScreenInputAreasChange;

        public delegate void DelScreenInputAreaEvent();
        public event DelScreenInputAreaEvent OnPointerDownUpdated;
        public event DelScreenInputAreaEvent OnScalesChange;

        // References ---------------------------------------------------------
        private Canvas _canvas;

        // Public settings: ---------------------------------------------------
        public string areaID = string.Empty;

        // Private settings: --------------------------------------------------
        private float _timePointerDown;

        [InspectorHelp("All distance values are in the same unit as the Canvas Scaler. Constant Physical Size with Centimeters is recommended.", InspectorHelpAttribute.MessageType.Info)]
        [Header("Size Settings")]
        public float smallScreenDiagonalSizeReference = 8.9f;
        public float largeScreenDiagonalSizeReference = 25.5f;

        [Space]
        [Header("Drag Settings")]
        public float minDragSmallScreen = 0.1f;
        public float maxDragSmallScreen = 1.75f;

        public float minDragLargeScreen = 0.2f;
        public float maxDragLargeScreen = 3.5f;
        
        [Header("Tap Settings")]
        public float tapMaxDuration = 1; // in seconds
        public float tapMaxDrag = 0.5f;
        
        [Space]
        [Header("Mouse Support Settings")]
        public bool supportRightButton = true;
        public bool supportMiddleButton = true;
        public bool supportLeftButton = true;

        // Private variables: -------------------------------------------------
        private int _dragPointerID = -1;
        private int _tapPointerID = -1;

        /// <summary>
        /// Holds only enabled areas with a non-empty areaID, keyed by that ID; OnEnable adds and
        /// OnDisable removes.
        /// </summary>
        private static Dictionary<string, ScreenInputArea> areas = new Dictionary<string, ScreenInputArea>(4);

        // Read only properties: ----------------------------------------------
        public bool IsDragging { get; private set; }
        public float MinDragDistance { get; private set; }
        public float MaxDragDistance { get; private set; }
        public Vector2 PointerDownPosition { get; private set; }
        public Vector2 DragOriginPosition { get; private set; }
        public Vector2 DragValue { get; private set; }
        public bool ButtonValue { get; private set; }
        public bool ReleaseValue { get; private set; }
        public bool TapValue { get; private set; }

        // Unity Methods ------------------------------------------------------
        protected void Awake()
        {
            _canvas = GetComponentInParent<Canvas>();
            // The canvas must be found before the first recalculation, because
            // RecalculateDistanceValues does nothing while _canvas is null.
            RecalculateDistanceValues();
        }

        protected override void OnEnable()
        {
            // Distances are recomputed before registering, so a listener that reacts to the
            // registry change already reads current Min/MaxDragDistance.
            RecalculateDistanceValues();
            AddArea(this);
        }

        protected override void OnDisable()
        {
            RemoveArea(this);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            RecalculateDistanceValues();
        }

        private void RecalculateDistanceValues()
        {
            // Also covers a rect change that arrives before Awake has cached the canvas, or an
            // object with no parent Canvas.
            if (_canvas == null)
                return;

            RectTransform rectTransform = (RectTransform)_canvas.transform;

            // The diagonal is measured on the Canvas's own rect, in canvas units rather than
            // pixels, to compare it with the size references.
            float diagonal = Mathf.Sqrt(rectTransform.rect.width * rectTransform.rect.width + rectTransform.rect.height * rectTransform.rect.height);

            // InverseLerp clamps to 0–1, so the result stays between the small and large settings.
            // Example: a diagonal of 17.2 gives (17.2 - 8.9) / 16.6 = 0.5, so MinDragDistance =
            // 0.15 and MaxDragDistance = 2.625.
            MinDragDistance = Mathf.LerpUnclamped(minDragSmallScreen, minDragLargeScreen, Mathf.InverseLerp(smallScreenDiagonalSizeReference, largeScreenDiagonalSizeReference, diagonal));
            MaxDragDistance = Mathf.LerpUnclamped(maxDragSmallScreen, maxDragLargeScreen, Mathf.InverseLerp(smallScreenDiagonalSizeReference, largeScreenDiagonalSizeReference, diagonal));

            if (OnScalesChange != null)
                OnScalesChange();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A second drag that starts while one is active is ignored, so the first pointer keeps
            // control of the stick.
            if (IsDragging || !IsButtonSupported(eventData.button))
                return;

            IsDragging = true;
            _dragPointerID = eventData.pointerId;
            DragOriginPosition = eventData.position;
            DragValue = Vector2.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!IsDragging || !IsButtonSupported(eventData.button) || _dragPointerID != eventData.pointerId)
                return;

            UpdateDragPosition(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!IsDragging || !IsButtonSupported(eventData.button) || _dragPointerID != eventData.pointerId)
                return;

            IsDragging = false;

            _dragPointerID = -1;
            DragValue = Vector2.zero;

            // Sets ReleaseValue for one frame so pollers can notice that the drag ended.
            StartCoroutine(OnRelease());
        }

        public void UpdateDragPosition(Vector2 position)
        {
            // Dividing by scaleFactor turns the screen-pixel offset into the same canvas units as
            // the drag distances.
            Vector2 dragVector = (position - DragOriginPosition) / _canvas.scaleFactor;
            // A drag shorter than the minimum gives 0 and one at or past the maximum gives 1.
            // Example with min 0.15 and max 2.625: a length of 1.3875 gives (1.3875 - 0.15) /
            // 2.475 = 0.5, so DragValue is a half-length vector in the drag direction.
            float dragUnitForce = Mathf.Clamp01((dragVector.magnitude - MinDragDistance) / (MaxDragDistance - MinDragDistance));
            DragValue = dragUnitForce * dragVector.normalized;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!IsButtonSupported(eventData.button))
                return;

            PointerDownPosition = eventData.position;
            _timePointerDown = Time.time;
            _tapPointerID = eventData.pointerId;
            // ButtonValue stays true until the same pointer is released in OnPointerUp.
            ButtonValue = true;

            if (OnPointerDownUpdated != null)
                OnPointerDownUpdated();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Only the pointer that pressed last can end the press; releases from other pointers
            // are ignored.
            if (!IsButtonSupported(eventData.button) || _tapPointerID != eventData.pointerId)
                return;

            ButtonValue = false;
            _tapPointerID = -1;

            // tap
            float upTime = Mathf.Abs(Time.time - _timePointerDown);
            // Movement is measured from the event's own press position and converted to canvas
            // units, as for drags.
            float upDragDistance = (eventData.position - eventData.pressPosition).magnitude / _canvas.scaleFactor;

            // Example with the defaults: a release after 0.4 s that moved 0.3 units counts as a
            // tap, while one that moved 0.6 units, or lasted 1.2 s, does not.
            if (upTime <= tapMaxDuration && upDragDistance <= tapMaxDrag)
                StartCoroutine(OnTap());
        }

        private IEnumerator OnTap()
        {
            // TapValue stays true from here until the coroutine resumes on the next frame, so code
            // polling every frame sees it once.
            TapValue = true;
            yield return null;
            TapValue = false;
        }

        private IEnumerator OnRelease()
        {
            ReleaseValue = true;
            yield return null;
            ReleaseValue = false;
        }

        private bool IsButtonSupported(PointerEventData.InputButton button)
        {

            switch(button)
            {
                case PointerEventData.InputButton.Left: return supportLeftButton;
                case PointerEventData.InputButton.Right: return supportRightButton;
                case PointerEventData.InputButton.Middle: return supportMiddleButton;

                // Any button other than left, right or middle is always rejected.
                default: return false;
            }
        }

        // Static registry of areas. -------
        private static void AddArea(ScreenInputArea area)
        {
            if (areas == null) // because unity is bad at initializing class properties correctly.
                areas = new Dictionary<string, ScreenInputArea>(4);

            if (area == null || area.areaID == string.Empty)
                return;

            // Dictionary.Add throws if another registered area already has this ID, so IDs must be
            // unique among enabled areas.
            areas.Add(area.areaID, area);

            if (OnExistingScreenInputAreasChange != null)
                OnExistingScreenInputAreasChange();
        }

        private static void RemoveArea(ScreenInputArea area)
        {
            // Listeners are notified only when an entry was actually removed, so areas with an
            // empty ID never trigger the event.
            if (areas.Remove(area.areaID))
            {
                if (OnExistingScreenInputAreasChange != null)
                    OnExistingScreenInputAreasChange();
            }
        }

        public static ScreenInputArea GetArea(string areaID)
        {
            // Returns null when no enabled area has this ID, which callers treat as "area not
            // present".
            if (areas.ContainsKey(areaID))
                return areas[areaID];

            return null;
        }
    }
}
