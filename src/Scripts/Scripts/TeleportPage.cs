/*
 * A scroll page that stores a scene id and shows the name of the map room tied to that scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeleportPage : ScrollSnapPage {
    public string sceneId;
    public Text textLocation;

    public void SetPage( string id ) {
        sceneId = id;
        textLocation.text = PersistentSingleton<MapManager>.instance.map.GetRelatedMapRoom( sceneId ).GetRoomName();
    }
}
