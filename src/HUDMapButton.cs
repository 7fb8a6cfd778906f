/*
 * Forwards a map HUD toggle to the MapManager singleton.
 */
using UnityEngine;

public class HUDMapButton : MonoBehaviour
{
    public void ToggleMapHUD()
    {
        PersistentSingleton<MapManager>.instance.ToggleMapHUD();
    }
}
