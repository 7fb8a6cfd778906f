/*
 * Pans a UI element each frame using the first Rewired player's UIHorizontal and UIVertical axes.
 * It works either through the parent ScrollRect's normalized position or by moving the transform
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPan : MonoBehaviour
{
    public float stickMovementMultiplier = 20;

    ScrollRect _scrollRect;
    public bool useScrollRectNormalization;

    Rewired.Player _player;
    
    // Use this for initialization
    public void Start()
    {
        _scrollRect = GetComponentInParent<ScrollRect>();
        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        float x, y;
        if (useScrollRectNormalization && _scrollRect != null)
        {
            x = _scrollRect.horizontalNormalizedPosition;
            y = _scrollRect.verticalNormalizedPosition;

            // Steps are in normalized units. With a multiplier of 20, a full stick moves 0.02 per
            // frame, about 50 frames across the whole range.
            x += 0.001f * stickMovementMultiplier * _player.GetAxis("UIHorizontal");
            y += 0.001f * stickMovementMultiplier * _player.GetAxis("UIVertical");

            _scrollRect.normalizedPosition = new Vector2(x, y);
        }
        else
        {
            RectTransform rt = transform as RectTransform;
            x = rt.position.x;
            y = rt.position.y;

            // Subtracts, so the element moves against the stick. The movement is per frame, not
            // per second.
            x -= stickMovementMultiplier * _player.GetAxis("UIHorizontal");
            y -= stickMovementMultiplier * _player.GetAxis("UIVertical");
            rt.position = new Vector2(x, y);
        }
    }
}
