/*
 * Stores int, float and string values by key either in Unity's PlayerPrefs or in a SaveManager
 * SaveState, chosen by _useSaveManager. Every Set or Delete call writes to the chosen backend and
 * then saves at once, showing a save icon that fades in and then out. The Get overloads without a
 * default return 0, 0f or null for a missing key in SaveState mode, while PlayerPrefs returns its
 * own defaults.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// PlayerPrefsManager acts as a PlayerPrefs like interface but it can either use the default PlayerPrefs or the SaveManager to save variables
/// </summary>
public class PlayerPrefsManager : PersistentSingleton<PlayerPrefsManager>
{
    private const string PLAYER_PREFS_SAVE_NAME = "PlayerPrefs";

    public Image icon;
    public float iconFadeInTime = 1f;
    public float iconFadeOutTime = 2f;

    /// <summary>
    /// Holds the values as boxed objects in SaveState mode; it is loaded only in Awake.
    /// </summary>
    private SaveManager.SaveState _currentState;
    private Tweener _iconFadeTweener;
    private bool _useSaveManager;



    #region Saving and Loading

    protected override void Awake()
    {
        base.Awake();

        //make sure the image is transparent, and that it's disabled
        Color newColor = icon.color;
        // Starting fully transparent and inactive lets the first fade-in run from alpha 0.
        newColor.a = 0;
        icon.color = newColor;
        icon.gameObject.SetActive(false);

        if (_useSaveManager) {
            Load();
        }
    }

    private void Load()
    {
        _currentState = SaveManager.LoadSaveState(PLAYER_PREFS_SAVE_NAME);
    }

    //saves using either the SaveManager or the default PlayerPrefs
    private void Save()
    {
        // The icon calls bracket the write, but the fades themselves play out over the following
        // frames.
        TurnIconOn();

        if (_useSaveManager) {
            SaveManager.SaveSaveState(PLAYER_PREFS_SAVE_NAME, _currentState);
        } else {
            PlayerPrefs.Save();
        }

        TurnIconOff();
    }

    #endregion


    #region Set region
    public void SetInt(string key, int value)
    {
        if (_useSaveManager) {
            _currentState.savedObjects[key] = value;
        } else {
            PlayerPrefs.SetInt(key, value);
        }

        Save();
    }

    public void SetFloat(string key, float value)
    {
        if (_useSaveManager) {
            _currentState.savedObjects[key] = value;
        } else {
            PlayerPrefs.SetFloat(key, value);
        }

        Save();
    }

    public void SetString(string key, string value)
    {
        if (_useSaveManager) {
            _currentState.savedObjects[key] = value;
        } else {
            PlayerPrefs.SetString(key, value);
        }

        Save();
    }
    #endregion

    #region Delete Region
    public void DeleteKey(string key)
    {
        if (_useSaveManager) {
            _currentState.savedObjects.Remove(key);
        } else {
            PlayerPrefs.DeleteKey(key);
        }

        Save();
    }

    public void DeleteAll()
    {
        if (_useSaveManager) {
            _currentState = new SaveManager.SaveState();
        } else {
            PlayerPrefs.DeleteAll();
        }

        Save();
    }
    #endregion

    #region Get region
    public int GetInt(string key)
    {
        if (_useSaveManager) {
            if (_currentState.savedObjects.ContainsKey(key)) {
                // Values are unboxed with a direct cast, so reading with the wrong getter, such as
                // GetFloat on a value stored by SetInt, throws InvalidCastException.
                return (int)_currentState.savedObjects[key];
            } else {
                return 0;
            }
        } else {
            return PlayerPrefs.GetInt(key);
        }

    }

    public float GetFloat(string key)
    {
        if (_useSaveManager) {
            if (_currentState.savedObjects.ContainsKey(key)) {
                return (float)_currentState.savedObjects[key];
            } else {
                return 0f;
            }
        } else {
            return PlayerPrefs.GetFloat(key);
        }

    }

    public string GetString(string key)
    {
        if (_useSaveManager) {
            if (_currentState.savedObjects.ContainsKey(key)) {
                return (string)_currentState.savedObjects[key];
            } else {
                // PlayerPrefs.GetString returns an empty string for a missing key, whereas this
                // path returns null.
                return null;
            }
        } else {
            return PlayerPrefs.GetString(key);
        }

    }

    public int GetInt(string key, int defaultValue)
    {
        if (_useSaveManager) {
            if (_currentState.savedObjects.ContainsKey(key)) {
                return (int)_currentState.savedObjects[key];
            } else {
                return defaultValue;
            }
        } else {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

    }

    public float GetFloat(string key, float defaultValue)
    {
        if (_useSaveManager) {
            if (_currentState.savedObjects.ContainsKey(key)) {
                return (float)_currentState.savedObjects[key];
            } else {
                return defaultValue;
            }
        } else {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

    }

    public string GetString(string key, string defaultValue)
    {
        if (_useSaveManager) {
            if (_currentState.savedObjects.ContainsKey(key)) {
                return (string)_currentState.savedObjects[key];
            } else {
                return defaultValue;
            }
        } else {
            return PlayerPrefs.GetString(key, defaultValue);
        }

    }
    #endregion

    public bool HasKey(string key)
    {
        if (_useSaveManager) {
            return _currentState.savedObjects.ContainsKey(key);
        } else {
            return PlayerPrefs.HasKey(key);
        } 
    }


    #region icon Behaviours

    private void TurnIconOn()
    {
        if (_iconFadeTweener != null) {
            // Killing the running tween stops a fade-out in progress without its completion
            // callback, so the icon is not hidden under the new fade-in.
            _iconFadeTweener.Kill();
        }

        icon.gameObject.SetActive(true);
        // SetUpdate(true) makes the fade ignore Time.timeScale, so it still plays while the game
        // is paused.
        _iconFadeTweener = icon.DOFade(1, iconFadeInTime).SetUpdate(true);
    }

    private void TurnIconOff()
    {
        // Save calls this right after TurnIconOn, so the fade-in is normally still running; the
        // method re-runs itself when that fade completes and only then starts the fade-out, giving
        // iconFadeInTime in followed by iconFadeOutTime out.
        if (_iconFadeTweener != null && !_iconFadeTweener.IsComplete()) {
            _iconFadeTweener.OnComplete(TurnIconOff);
            return;
        }

        _iconFadeTweener = icon.DOFade(0, iconFadeOutTime).OnComplete(IconFadeOutComplete).SetUpdate(true);
    }

    private void IconFadeOutComplete()
    {
        // Clearing the tweener lets the next TurnIconOff start its fade-out without waiting.
        icon.gameObject.SetActive(false);
        _iconFadeTweener = null;
    }
    #endregion
}
