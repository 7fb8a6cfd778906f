/*
 * Swaps the required Image's sprite to the one set for each state it receives, so a control such
 * as SpreadableSlider can drive extra graphics.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpreadedButtonImage : MonoBehaviour, ISpreaded
{
    public Sprite normal;
    public Sprite highlighted;
    public Sprite pressed;
    public Sprite disabled;

    private Image img;

    private void Awake()
    {
        img = GetComponent<Image>();
    }

    public void ChangeState(SpreadSelectionState state)
    {
        // Ignores states that arrive before Awake has found the Image.
        if (!img)
            return;

        // Any state without a case leaves the current sprite in place.
        switch(state)
        {
            case SpreadSelectionState.Normal:
                img.sprite = normal;
                break;
            case SpreadSelectionState.Highlighted:
                img.sprite = highlighted;
                break;
            case SpreadSelectionState.Pressed:
                img.sprite = pressed;
                break;
            case SpreadSelectionState.Disabled:
                img.sprite = disabled;
                break;
        }
    }
}
