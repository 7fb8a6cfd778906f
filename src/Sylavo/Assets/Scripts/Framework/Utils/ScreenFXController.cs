/*
 * Fades a full-screen overlay through the ScreenFXManager singleton, using colors, duration,
 * easing and style set in the inspector. Do moves toward toColor and DoInversed toward fromColor.
 * Either can run automatically on Start or OnEnable.
 */
using DG.Tweening;
using UnityEngine;

public class ScreenFXController : MonoBehaviour 
{
    public bool doOnStart;
    public bool doOnEnable;
    [Header("Fades")]
    public ScreenFXManager.ScreenOverlayStyle style;
    public bool useCurrentFromColor;
    public bool useCurrentFromAlpha;
    public float duration = 1f;
    public Color fromColor = Color.white;
    public Color toColor = Color.black;
    public Ease easing = Ease.Linear;

    private void OnEnable()
    {
        if (doOnEnable)
            Do();
    }

    private void Start() 
    {
        if (doOnStart)
            Do();
    }

    [Button]
    public void Do()
    {
        // Do returns early when the GameManager singleton is missing, whereas DoInversed checks
        // for ScreenFXManager itself.
        if (PersistentSingleton<GameManager>.instance == null)
            return;

        // A duration of zero or less skips the tween and sets the target color immediately.
        if (duration > 0)
        {
            // With useCurrentFromColor, no start color is passed and fromColor goes unused.
            // Otherwise fromColor is the explicit start, and useCurrentFromAlpha is handed on to
            // the manager.
            if (useCurrentFromColor)
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, toColor, easing, style);
            else
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, fromColor, toColor, easing, style, useCurrentFromAlpha);
        }
        else
        {
            PersistentSingleton<ScreenFXManager>.instance.SetOverlayColor(toColor, style);
        }
    }

    [Button]
    public void DoInversed()
    {
        if (PersistentSingleton<ScreenFXManager>.instance == null)
            return;

        if (duration > 0)
        {
            // Mirrors Do with the two colors swapped: the target becomes fromColor, and the
            // explicit fade runs from toColor.
            if (useCurrentFromColor)
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, fromColor, easing, style);
            else
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, toColor, fromColor, easing, style, useCurrentFromAlpha);
        }
        else
        {
            PersistentSingleton<ScreenFXManager>.instance.SetOverlayColor(fromColor, style);
        }
    }

}
