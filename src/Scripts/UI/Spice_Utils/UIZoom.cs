/*
 * Zooms a UI element by changing its uniform scale from two-finger pinches and the first Rewired
 * player's UIZoom axis, keeping the scale between minScale and maxScale. While two or more touches
 * are down it takes over the parent ScrollRect, if there is one. It gives the ScrollRect its
 * settings back once fewer touches remain. Start must run first to store those settings and find
 * the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIZoom : MonoBehaviour
{
    public float stickZoomMultiplier = 0.1f;
    public float pinchSensibility = 0.005f;

    public float minScale = 0.5f;
    public float maxScale = 2f;

    ScrollRect _scrollRect;
    bool _scrollRectOriginalHorizontal;
    bool _scrollRectOriginalVertical;
    ScrollRect.MovementType _scrollRectOriginalMovementType;

    Rewired.Player _player;

    public void Start()
    {
        _scrollRect = GetComponentInParent<ScrollRect>();
        // Saves the settings that a pinch overrides, so they can be restored afterwards.
        if (_scrollRect != null)
        {
            _scrollRectOriginalHorizontal = _scrollRect.horizontal;
            _scrollRectOriginalVertical = _scrollRect.vertical;
            _scrollRectOriginalMovementType = _scrollRect.movementType;
        }

        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        float zoom = 0;

        // Handle pinch.
        if (Input.touchCount >= 2)
        {
            // Stops the ScrollRect from dragging or coasting the content while fingers pinch, and
            // lets the content go past its bounds as it grows.
            if (_scrollRect != null)
            {
                _scrollRect.horizontal = false;
                _scrollRect.vertical = false;
                _scrollRect.StopMovement();
                _scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
            }

            // Get touches.
            var touchZero = Input.GetTouch(0);
            var touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // The change in finger spread this frame, in pixels, times the sensibility. Fingers
            // moving from 200 to 300 apart give 100 × 0.005 = 0.5 of scale.
            zoom = (touchDeltaMag - prevTouchDeltaMag) * pinchSensibility;
        }
        else if (_scrollRect != null)
        {
            // Runs on every frame with fewer than two touches, restoring the saved settings.
            _scrollRect.horizontal = _scrollRectOriginalHorizontal;
            _scrollRect.vertical = _scrollRectOriginalVertical;
            _scrollRect.movementType = _scrollRectOriginalMovementType;
        }

        RectTransform rt = transform as RectTransform;

        // Handle joystick.
        zoom += stickZoomMultiplier * _player.GetAxis("UIZoom");
        
        // Pinch and stick amounts add together. With the defaults a full stick adds 0.1 of scale
        // per frame.
        if (zoom != 0)
        {
            AddScale(zoom);
        }
    }

    void AddScale(float scaleDiff)
    {
        // The x scale stands for the whole uniform scale.
        float prevScale = transform.localScale.x;
        float newScale = Mathf.Clamp(prevScale + scaleDiff, minScale, maxScale);
        // Uses the clamped scale, so at a limit the ratio is zero and the position does not move.
        float scaleDiffRatio = (newScale / prevScale) - 1;

        RectTransform rt = transform as RectTransform;
        rt.localScale = new Vector3(newScale, newScale, rt.localScale.z);
        // Scales the offset from the anchor by the same ratio, so the content under the anchor
        // stays in place. Growing from 1 to 1.5 gives a ratio of 0.5 and moves (100,0) to (150,0).
        rt.anchoredPosition += rt.anchoredPosition * scaleDiffRatio;
    }
}
