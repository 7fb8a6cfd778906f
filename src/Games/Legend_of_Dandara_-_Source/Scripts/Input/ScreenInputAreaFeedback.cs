/*
 * Draws a floating virtual stick for one ScreenInputArea, looked up by areaID and then by
 * secondaryAreaID if the first is missing. It follows the registry's static change event,
 * rebinding to the area's pointer-down and scale events and hiding its own GameObject when neither
 * ID is registered. Ring and stick scales come from the area's drag distances. Each LateUpdate
 * moves the stick by the current drag, pins the widget to the press point while touching and
 * resets it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Dandara.Input;

public class ScreenInputAreaFeedback : MonoBehaviour
{
    [Space]
    public RectTransform analogStick;
    public RectTransform analogAreaMin;
    public RectTransform analogAreaMax;
    public RectTransform instructions;

    public string areaID = string.Empty;
    public string secondaryAreaID = string.Empty;

    public float instructionsShakeFactor = 0.5f;

    public Switchable touchingFeedbackSwitchable;

    private ScreenInputArea _area = null;

    private void Awake()
    {
        // The static subscription is made in Awake and removed only in OnDestroy, so it stays
        // active while this object is hidden and can switch it back on when a matching area
        // registers.
        ScreenInputArea.OnExistingScreenInputAreasChange += OnExistingScreenInputAreasChange;
        OnExistingScreenInputAreasChange();
        UpdateSizes();
        Reposition();
    }

    private void OnDestroy()
    {
        ScreenInputArea.OnExistingScreenInputAreasChange -= OnExistingScreenInputAreasChange;
        if (_area != null)
        {
            _area.OnPointerDownUpdated -= OnPointerDownUpdated;
            _area.OnScalesChange -= UpdateSizes;
            _area = null;
        }
    }

    private void OnExistingScreenInputAreasChange()
    {
        // Handlers on the previous area are removed first, so switching areas never leaves two
        // areas driving this widget.
        if (_area != null)
        {
            _area.OnPointerDownUpdated -= OnPointerDownUpdated;
            _area.OnScalesChange -= UpdateSizes;
            _area = null;
        }

        _area = ScreenInputArea.GetArea(areaID);
        if (_area == null)
            _area = ScreenInputArea.GetArea(secondaryAreaID);

        if (_area == null)
            gameObject.SetActive(false);
        else
        {
            _area.OnPointerDownUpdated += OnPointerDownUpdated;
            _area.OnScalesChange += UpdateSizes;
            gameObject.SetActive(true);
        }
    }

    private void OnPointerDownUpdated()
    {
        if (!enabled)
            return;

        // A zero PointerDownPosition is treated as "never pressed", so the widget keeps its place
        // until a real press arrives.
        if (_area.PointerDownPosition != Vector2.zero)
            transform.position = _area.PointerDownPosition;
    }

    private void OnEnable()
    {
        UpdateSizes();
        Reposition();
    }

    private void OnDisable()
    {
        Reposition();
    }

    private void UpdateSizes()
    {
        if (_area == null)
        {
            gameObject.SetActive(false);
            return;
        }

        Vector3 minSize = Vector3.one;
        Vector3 maxSize = Vector3.one;
        Vector3 stickSize = Vector3.one;

        // Scales are diameters in canvas units: the inner ring is twice the minimum drag distance.
        // Example: MinDragDistance 0.15 gives a scale of 0.3, and MaxDragDistance 2.625 gives 6.3
        // for the outer ring and 2.1 for the stick.
        minSize.y = minSize.x = _area.MinDragDistance * 2.0f;
        maxSize.y = maxSize.x = _area.MaxDragDistance * 2.4f;
        stickSize.y = stickSize.x = _area.MaxDragDistance * 0.8f;

        analogAreaMin.localScale = minSize;
        analogAreaMax.localScale = maxSize;
        analogStick.localScale = stickSize;
    }

    private void LateUpdate()
    {
        if (_area == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // A full-strength drag (length 1) moves the stick exactly MaxDragDistance away from the
        // widget's centre.
        analogStick.localPosition = _area.DragValue * _area.MaxDragDistance;

        if ((_area.IsDragging || _area.ButtonValue) && _area.PointerDownPosition != Vector2.zero)
        {
            transform.position = _area.PointerDownPosition;

            if (instructions != null)
            {
                // The instructions shake more strongly as the drag gets stronger, and stay still
                // when DragValue is zero.
                instructions.localPosition = Random.insideUnitCircle * instructionsShakeFactor * _area.DragValue.magnitude;
            }

            if (touchingFeedbackSwitchable != null)
            {
                touchingFeedbackSwitchable.TurnOn();
            }
        }
        else
        {
            // Without a touch, the widget and its parts are put back at their rest positions every
            // frame.
            Reposition();

            if (touchingFeedbackSwitchable != null)
            {
                touchingFeedbackSwitchable.TurnOff();
            }
        }
    }

    private void Reposition()
    {
        transform.localPosition = Vector3.zero;
        analogStick.localPosition = Vector3.zero;
        if (instructions != null)
            instructions.localPosition = Vector3.zero;
    }
}
