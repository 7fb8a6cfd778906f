/*
 * Moves the game to another scene, either when Change is called or at Start if _goToSceneOnStart
 * is set, and can append the destination's map room name to a label. With a GameManager, it goes
 * through ChangeRoom, using _fakeCurrentScene as the origin along with the spawn id and transition
 * style. Without one, it loads the scene directly through Unity's SceneManager, bypassing spawn
 * and transition handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeRoomComponent : MonoBehaviour {

    [SerializeField]
    private Text text;

    [SerializeField]
    private ScreenTransitionManager.TransitionStyle transitionStyle;

    [Header("Other Side")]
    [SerializeField]
    private SpawnID _otherSideID;
    [SerializeField]
    private bool _goToSceneOnStart = false;

    [SerializeField]
    [SceneInfo]
    private string _otherSideScene = string.Empty;

    [Header("Fake")]
    [SerializeField]
    [SceneInfo]
    private string _fakeCurrentScene = string.Empty;

    public void Start()
    {
        if (text != null)
        {
            // MapManager must exist whenever a label is assigned.
            MapRoom mapRoom = PersistentSingleton<MapManager>.instance.map.GetRelatedMapRoom(_otherSideScene);

            if (mapRoom != null)
            {
                // The room name is added to whatever text the label already holds, turning "Exit"
                // into "Exit (RoomName)".
                text.text += " (" + mapRoom.GetRoomName() + ")";
            }
        }

        if (_goToSceneOnStart)
        {
            Change();
        }
    }

    public void Change()
	{
		if (PersistentSingleton<GameManager>.instance)
		{
			PersistentSingleton<GameManager>.instance.ChangeRoom(_fakeCurrentScene, _otherSideScene, _otherSideID, transitionStyle, true);
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(_otherSideScene);
		}
	}

}
