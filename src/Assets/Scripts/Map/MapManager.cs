/*
 * Owns the single map, places it in a ScrollRect and opens or closes it as a HUD. Awake
 * instantiates mapPrefab or adopts a child Map, hooks the GameManager's pause event and caches the
 * player; Start binds two Rewired button actions to TurnOnMap and TurnOffMap. Opening locks the
 * player under the "Map" id and enables the MenuMap input category; closing undoes both. Pausing,
 * any player health change or any player lock with another id closes the map.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

[RequireComponent(typeof(Switchable))]
public class MapManager : PersistentSingleton<MapManager>
{
    /// <summary>
    /// Lock id held on the player while the map is open; OnPlayerLock ignores locks carrying it.
    /// </summary>
    private const string MapLockID = "Map";

    private Map _map;

    #region private variables
    public Map mapPrefab;
    public ScrollRect scrollRect;

    private Switchable _switchable;
    private PlayerController _player;
    #endregion

    #region public properties

    public Map map
    {
        get { return _map; }
    }
    #endregion

    protected override void Awake()
    {
        _switchable = GetComponent<Switchable>();

        base.Awake();

        // _map is still null here, so an assigned mapPrefab is always instantiated; the child Map
        // is used only when no prefab is set.
        if (_map == null && mapPrefab != null) {
            SetMap((Map)Instantiate(mapPrefab));
        } else {
            Map childMap = GetComponentInChildren<Map>();
            if (childMap != null) {
                SetMap(childMap);
            }
        }

        if (scrollRect == null) {
            Debug.LogError("Ops! A scroll Rect is needed for MapManager to know where to put the map");
        }

        _player = PersistentSingleton<GameManager>.instance.GetPlayer();

        PersistentSingleton<GameManager>.instance.OnPausedStateChange += OnPauseChanged;
    }

    private void Start()
    {
        if (_player != null && _player.Health != null) {
            _player.Health.OnHealthChange += OnPlayerHealthChange;
        }

        // Both delegates fire on the frame the button goes down; repeated presses do nothing extra
        // because each method checks the Switchable state.
        _player.RewiredPlayer.AddInputEventDelegate(TurnOnMap, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 11);
        _player.RewiredPlayer.AddInputEventDelegate(TurnOffMap, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, 13);
    }

    private void Destroy()
    {
        _player.RewiredPlayer.RemoveInputEventDelegate(TurnOnMap);
        _player.RewiredPlayer.RemoveInputEventDelegate(TurnOffMap);

        if (_player != null && _player.Health != null) {
            _player.Health.OnHealthChange -= OnPlayerHealthChange;
        }
    }



    private void OnEnable()
    {
        if (_player != null) {
            _player.OnLock += OnPlayerLock;
        }
    }

    private void OnDisable()
    {
        if (_player != null) {
            _player.OnLock -= OnPlayerLock;
        }
    }

    private void OnPlayerLock(string id)
    {
        // Ignoring MapLockID keeps the map's own lock, placed in TurnOnMap, from closing it.
        if (id != MapLockID) {
            TurnOffMap();
        }
    }

    private void OnPauseChanged(bool isPaused)
    {
        // Unpausing does not reopen the map.
        if (isPaused) {
            TurnOffMap();
        }
    }

    private void OnPlayerHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        TurnOffMap();
    }


    private void SetMap(Map newMap)
    {
        // Only the first map is kept; later calls change nothing.
        if (_map == null) {
            _map = newMap;
            RectTransform newRect = (RectTransform)newMap.transform;
            if (newRect == null) {
                Debug.LogError("Map transform should be rectTransform");
                return;
            }
            scrollRect.content = newRect;

            if (scrollRect.viewport != null) {
                // Passing false keeps the map's local layout values instead of preserving its
                // world position under the viewport.
                newRect.SetParent(scrollRect.viewport, false);
            }
        }
    }
    private void RemoveMap()
    {
        if (_map != null) {
            scrollRect.content = null;
            Destroy(_map.gameObject);
        }
    }

    public void ToggleMapHUD()
    {
        if (_switchable.IsOn()) {
            TurnOffMap();
        } else {
            if (!_player.IsLocked()) {
                TurnOnMap();
            }
        }
    }

    public void TurnOnMap(InputActionEventData data)
    {
        TurnOnMap();   
    }

    public void TurnOnMap()
    {
        // Opens only if closed, the player is not locked and the PU_Map story event is set.
        if (!_switchable.IsOn() && !_player.IsLocked() && PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.PU_Map)) {
            _switchable.TurnOn();
            _player.Lock(MapLockID, false, false);
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.MenuMap);
        }

    }

    public void TurnOffMap(InputActionEventData data)
    {
        TurnOffMap();
    }

    public void TurnOffMap()
    {
        if (_switchable.IsOn()) {
            _switchable.TurnOff();
            // Unlocks with the same id TurnOnMap locked with.
            _player.Unlock(MapLockID);
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.MenuMap);
        }
    }


}
