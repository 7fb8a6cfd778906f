// Scene content for the camera of the game scene: the "MainCamera"-tagged orthographic camera with CameraMovement (following
// the "Player"), its CameraDramaticZoom and FreeCamera (both off until CameraMovement turns them on), and the perspective parallax
// camera behind it; plus the ScreenFXManager whose global camera settings (zoom-out, aim) CameraMovement reads.
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>The main camera under parent (the GameManager keeps it through the room changes).</summary>
        public static CameraMovement BuildCamera(Transform parent = null)
        {
            if (PersistentSingleton<ScreenFXManager>.instance == null)
            {
                BuildScreenFX();
            }

            GameObject parallax = Build.Object("ParallaxCamera", parent);
            var parallaxCamera = parallax.AddComponent<Camera>();
            parallaxCamera.orthographic = false;
            parallaxCamera.fieldOfView = 60f;
            parallaxCamera.clearFlags = CameraClearFlags.SolidColor;
            parallaxCamera.backgroundColor = new Color(0.1f, 0.08f, 0.12f, 1f);
            parallaxCamera.depth = -1f;

            GameObject go = Build.Object("Main Camera", parent);
            go.SetActive(false);
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            var camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.clearFlags = CameraClearFlags.Depth;
            var movement = go.AddComponent<CameraMovement>();
            movement.parallaxCamera = parallaxCamera;
            movement.optionBase = new CameraParameters { cameraRestriction = new CameraRestriction() };
            go.AddComponent<CameraDramaticZoom>().defaultZoomParameters = new CameraDramaticZoom.ZoomParameters();
            go.AddComponent<FreeCamera>();
            go.SetActive(true);
            return movement;
        }
    }
}
