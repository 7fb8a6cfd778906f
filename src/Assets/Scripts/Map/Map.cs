/*
 * Builds a map from its MapRoom children, tracks which scenes the player has visited and frames
 * the map around the current room. Awake loads the visited-scene set from the SaveManager, then
 * indexes every room by its main and other scene names, colours it and marks it explored if any of
 * its scenes was visited. ChangingToScene runs on each scene change: it records a first visit,
 * saves the set, fires onMapStateUpdated and moves the map so the room's pivot sits at the anchor.
 * ResizeMap sizes the RectTransform to the bounding box of explored rooms plus a margin.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class Map : MonoBehaviour
{
    /// <summary>
    /// Save key under which the visited scene names are stored as a List&lt;string&gt;.
    /// </summary>
    public const string SAVE_ID_MAP_STATE = "Map.State";

    public UnityEvent onMapStateUpdated;
    public RectTransform changeOrderContainer;
    public MapRoom initialRoom;
    public RectTransform playerPositionIndicator;

    public Color mapFGColor;
    public Color roomHightlghtColor;
    public Color mapBGColor;

    public RectTransform mapContent;

    public float mapExtraBorder = 40f;

    #region private variables
    /// <summary>
    /// Scene name to room; several scenes can point to one room, and a scene listed twice keeps the
    /// last room registered.
    /// </summary>
    private Dictionary<string, MapRoom> _roomsDic;
    private HashSet<MapRoom> _mapRooms;

    private HashSet<string> _discoveredScenes;
    /// <summary>
    /// Counts scenes, not rooms: a room with a main scene and two other scenes adds 3 unless it is
    /// marked neverExplored.
    /// </summary>
    private int _discoverableScenesCount;

    private MapRoom _currentRoom;

    private RectTransform _rectTransform;
    #endregion


    public void Awake()
    {
        // Must run before the room loop, because AddSceneToMapConfiguration reads
        // _discoveredScenes, which is null until this sets it.
        GetState();

        _discoverableScenesCount = 0;

        _rectTransform = (RectTransform)transform;

        _roomsDic = new Dictionary<string, MapRoom>();
        _mapRooms = new HashSet<MapRoom>();

        MapRoom[] rooms = GetComponentsInChildren<MapRoom>();

        foreach (MapRoom room in rooms) {
            _mapRooms.Add(room);
            // The rooms are collected before being moved to changeOrderContainer, so reparenting
            // drops none of them from the loop.
            room.transform.SetParent(changeOrderContainer);

            room.hightlghtColor = roomHightlghtColor;
            room.fgColor = mapFGColor;
            room.bgColor = mapBGColor;

            AddSceneToMapConfiguration(room, room.GetMainScene());
            foreach (MapRoom.SceneArrayElement otherScene in room.GetOtherScenes()) {
                AddSceneToMapConfiguration(room, otherScene.scene);
            }
        }
    }

    private void AddSceneToMapConfiguration(MapRoom room, string scene)
    {
        _roomsDic[scene] = room;

        if (_discoveredScenes.Contains(scene)) {
            // Restores saved exploration; the second argument is false here, unlike the true
            // passed when a room is discovered during play.
            room.SetExplored(true, false);
        }

        if (!room.neverExplored) {
            _discoverableScenesCount++;
        }
    }

    public void Start()
    {
        ResizeMap();
    }

    public void StateUpdated()
    {
        // The set is copied into a List because GetState casts the saved value back to
        // List<string>.
        List<string> savedList = new List<string>(_discoveredScenes);

        if (PersistentSingleton<SaveManager>.instance != null) {
            PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_MAP_STATE, savedList);
        }

        // Listeners are notified even when no SaveManager exists and nothing was saved.
        onMapStateUpdated.Invoke();
    }

    private void GetState()
    {
        if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(SAVE_ID_MAP_STATE)) {
            _discoveredScenes = new HashSet<string>((List<string>)PersistentSingleton<SaveManager>.instance.Get(SAVE_ID_MAP_STATE));
        } else {
            _discoveredScenes = new HashSet<string>();
        }
    }

    public int GetNScenesDiscovered()
    {
        return _discoveredScenes.Count;
    }

    public int GetDiscoverableScenesCount()
    {
        return _discoverableScenesCount;
    }

    public MapRoom ChangingToScene(string scene)
    {
        if (_roomsDic.ContainsKey(scene)) {

            if (_currentRoom != null) {
                _currentRoom.StopCurrentRoomFeedback();
            }

            _currentRoom = _roomsDic[scene];

            if (!_currentRoom.neverExplored) {
                // HashSet.Add returns false for a scene already visited, so saving and resizing
                // happen only on a first visit.
                if (_discoveredScenes.Add(scene)) {
                    if (_currentRoom.SetExplored(true, true)) {
                        // Only resized when SetExplored reports a change, since ResizeMap bounds
                        // only explored rooms.
                        ResizeMap();
                    };
                    StateUpdated();

                };
            }

            _currentRoom.StartCurrentRoomFeedback();

            Transform pivot = _currentRoom.transform.Find("PivotPoint"); // If the room has a pivot point go to it, otherwise go to the center, but consider pivotPoint pos is at 0,0,0
            if (pivot == null) {
                pivot = _currentRoom.transform;
            }

            RectTransform rt = GetComponent<RectTransform>();
            // The pivot is taken into this map's local space, scaled by the x scale alone and
            // negated, so it lands on the anchor; a pivot at local (120, -30) with scale 2 gives
            // anchoredPosition (-240, 60).
            rt.anchoredPosition = -(transform.InverseTransformPoint(pivot.position) * rt.localScale.x);

            // Moving Player Indicator (if it exists)
            if (playerPositionIndicator != null) {

                // The indicator is placed at the pivot in its own parent's space, independent of
                // the map offset above.
                playerPositionIndicator.anchoredPosition = playerPositionIndicator.transform.parent.InverseTransformPoint(pivot.position);
                

            }
        } else {
            _currentRoom = null;
            // An unknown scene clears the current room, and the method returns null.
            Debug.LogError("Could not find MAP ROOM for current scene: " + scene + " , DON'T FORGET TO SET IT UP!!!!");
        }

        return _currentRoom;
    }

    public MapRoom GetRelatedMapRoom(string scene)
    {
        if (_roomsDic.ContainsKey(scene)) {
            return _roomsDic[scene];
        }
        Debug.LogError("No room for this scene yet!");
        return null;
    }


    public void ResizeMap()
    {
        // With no explored room the bounds stay at zero, so the map becomes a square twice
        // mapExtraBorder wide centred on the origin.
        Rect mapBorders = new Rect(0f, 0f, 0f, 0f);
        bool first = true;

        foreach (MapRoom mr in _mapRooms) {
            if (mr.IsExplored()) {
                Rect r = ((RectTransform)mr.transform).rect;
                // Each room's rect is taken as centred on its localPosition: a 60x40 room at (100,
                // 50) spans x 70..130 and y 30..70.
                r.x = mr.transform.localPosition.x - r.width / 2;
                r.y = mr.transform.localPosition.y - r.height / 2;
                if (first) {
                    mapBorders = r;
                    first = false;
                } else {
                    mapBorders.xMin = Mathf.Min(mapBorders.xMin, r.xMin);
                    mapBorders.xMax = Mathf.Max(mapBorders.xMax, r.xMax);
                    mapBorders.yMin = Mathf.Min(mapBorders.yMin, r.yMin);
                    mapBorders.yMax = Mathf.Max(mapBorders.yMax, r.yMax);
                }
            }
        }

        // With only that room and the default margin of 40, the result is 140x120 with centre
        // (100, 50).
        mapBorders.xMin -= mapExtraBorder;
        mapBorders.xMax += mapExtraBorder;
        mapBorders.yMin -= mapExtraBorder;
        mapBorders.yMax += mapExtraBorder;

        _rectTransform.sizeDelta = new Vector2(mapBorders.width, mapBorders.height);

        // Shifting the content by the negated centre, (-100, -50) in the example, centres the
        // explored area inside the resized rect.
        mapContent.localPosition = -mapBorders.center;
    }

    public MapRoom GetCurrentRoom()
    {
        return _currentRoom;
    }

}
