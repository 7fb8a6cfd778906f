// Scene content for the screen effects: ScreenFXManager with its two overlays (under and over the HUD), transparent at start.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Built inactive so ScreenFXManager wakes only after its private fields are set by
        /// Build.Set; the canvas is switched on at the end.
        /// </summary>
        public static ScreenFXManager BuildScreenFX()
        {
            GameObject canvas = Build.Object("ScreenFXCanvas", null, typeof(RectTransform));
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            var fx = canvas.AddComponent<ScreenFXManager>();
            // Added first, the under overlay is the earlier sibling and is drawn beneath the over
            // overlay on this canvas.
            Build.Set(fx, "_overlayUnderHUD", Overlay("OverlayUnderHUD", canvas.transform));
            Build.Set(fx, "_overlayOverHUD", Overlay("OverlayOverHUD", canvas.transform));
            Build.Set(fx, "_dramaticZooms", new[]
            {
                new ScreenFXManager.DramaticZoom { style = ScreenFXManager.DramaticZoomStyle.Interact, parameters = new CameraDramaticZoom.ZoomParameters { zoomAmount = 0.7f, time = 1.5f } }
            });
            canvas.SetActive(true);
            return fx;
        }

        private static Image Overlay(string name, Transform parent)
        {
            Image image = Build.Object(name, parent, typeof(RectTransform)).AddComponent<Image>();
            // Black at zero alpha, so the overlay shows nothing until its alpha is raised.
            image.color = new Color(0f, 0f, 0f, 0f);
            return image;
        }
    }
}
