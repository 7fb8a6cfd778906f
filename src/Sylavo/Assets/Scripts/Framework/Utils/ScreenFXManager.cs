/*
 * Two overlay images, one under and one over the HUD, each have their own tween slot, so fading
 * one never stops the other. Any colour change on an overlay first kills that overlay's tween, so
 * the newest call wins. Dramatic zoom settings are looked up by style in the inspector array.
 * GlobalCameraParameters hands out the same CameraData object every time, so changes made through
 * it are seen by every reader.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// Screen-wide effects: the colour overlays drawn over the game (fades and flashes, ScreenFXController),
// the dramatic zoom styles (DramaticZoomController, PowerupManager) and the global camera settings that
// CameraMovement reads (zoom-out while moving, aim offset).
public class ScreenFXManager : PersistentSingleton<ScreenFXManager>
{
    /// <summary>
    /// Which overlay is coloured: the one under the HUD or the one over everything.
    /// </summary>
    public enum ScreenOverlayStyle
    {
        UnderHUD,
        OverHUD
    }

    public enum DramaticZoomStyle
    {
        Interact
    }

    [Serializable]
    public class DramaticZoom
    {
        public DramaticZoomStyle style;
        public CameraDramaticZoom.ZoomParameters parameters;
    }

    [Serializable]
    public class CameraData
    {
        [Tooltip("Orthogonal size multiplier of the camera parameters that zoom.")]
        public float cameraZoomMultiplier = 1.1f;

        [Header("Aim")]
        [Tooltip("How much of the vector from the player to the aim moves the camera.")]
        public float cameraAimVectorSensitivity = 0.5f;
        [Tooltip("Largest distance the camera moves towards the aim.")]
        public float cameraAimVectorMaxLength = 3f;
        [Tooltip("Seconds the camera keeps the aim offset after aiming stops.")]
        public float cameraAimVectorBackDelay = 0.5f;
        [Tooltip("Units per second the camera comes back to the player after the delay.")]
        public float cameraAimVectorBackVelocity = 6f;
    }

    [Header("Overlays")]
    [SerializeField]
    private Image _overlayUnderHUD;
    [SerializeField]
    private Image _overlayOverHUD;

    [Header("Dramatic zoom")]
    [SerializeField]
    private DramaticZoom[] _dramaticZooms;

    [Header("Camera")]
    [SerializeField]
    private CameraData _cameraParameters = new CameraData();

    /// <summary>
    /// The running fade of each overlay, kept so KillTween can stop it before a new colour is set.
    /// </summary>
    private Tween _underHUDTween;
    private Tween _overHUDTween;

    public CameraData GlobalCameraParameters
    {
        get { return _cameraParameters; }
    }

    #region Overlay
    public void SetOverlayColor(Color color, ScreenOverlayStyle style)
    {
        Image overlay = GetOverlay(style);
        if (overlay == null)
        {
            return;
        }
        // Without this kill, a running fade would overwrite the colour just set on its next
        // update.
        KillTween(style);
        overlay.color = color;
    }

    public void OverlayFade(float duration, Color toColor, Ease easing, ScreenOverlayStyle style)
    {
        Image overlay = GetOverlay(style);
        if (overlay == null)
        {
            return;
        }
        // Starts from the overlay's present colour, so a fade that was cut short carries on from
        // where it stopped.
        OverlayFade(duration, overlay.color, toColor, easing, style, false);
    }

    public void OverlayFade(float duration, Color fromColor, Color toColor, Ease easing, ScreenOverlayStyle style, bool useCurrentFromAlpha)
    {
        Image overlay = GetOverlay(style);
        if (overlay == null)
        {
            return;
        }
        KillTween(style);

        if (useCurrentFromAlpha)
        {
            // Keeps fromColor's RGB but takes the overlay's present alpha. Black at alpha 0, with
            // the overlay at 0.6, starts the fade at black 0.6.
            fromColor.a = overlay.color.a;
        }
        overlay.color = fromColor;

        // The fade runs in unscaled time, so it plays during pauses. The easing shapes the change
        // over duration seconds.
        Tween fade = overlay.DOColor(toColor, duration).SetEase(easing).SetUpdate(true);
        if (style == ScreenOverlayStyle.OverHUD)
        {
            _overHUDTween = fade;
        }
        else
        {
            _underHUDTween = fade;
        }
    }

    private Image GetOverlay(ScreenOverlayStyle style)
    {
        // Any style other than OverHUD gives the under-HUD image.
        return style == ScreenOverlayStyle.OverHUD ? _overlayOverHUD : _overlayUnderHUD;
    }

    private void KillTween(ScreenOverlayStyle style)
    {
        Tween tween = style == ScreenOverlayStyle.OverHUD ? _overHUDTween : _underHUDTween;
        if (tween != null)
        {
            tween.Kill();
        }
    }
    #endregion

    public CameraDramaticZoom.ZoomParameters GetDramaticZoomParameters(DramaticZoomStyle style)
    {
        if (_dramaticZooms != null)
        {
            foreach (DramaticZoom zoom in _dramaticZooms)
            {
                // The first match wins. Null comes back when no entry has the style or the array
                // is unassigned.
                if (zoom.style == style)
                {
                    return zoom.parameters;
                }
            }
        }
        return null;
    }
}
