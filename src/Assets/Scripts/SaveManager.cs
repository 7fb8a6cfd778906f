/*
 * Keeps one in-memory SaveState of keyed objects, split into a persistent and a temporary
 * dictionary, and reads or writes it as a binary file named after the current save name. The state
 * is loaded lazily on the first Set, Get or Has call, or in Awake, using whatever name
 * SetCurrentSaveName set before then; changing the name later does not reload it. Saving first
 * copies the previous file to a single shared backup, and loading falls back to that backup when
 * the main file cannot be deserialized. A UI icon fades in while saving and fades out afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Manages saving and loading state for whatever it may be. You get to choose the saveName.
/// </summary>
public class SaveManager : PersistentSingleton<SaveManager>
{
    /// <summary>
    /// One backup path is shared by every save name, so it holds only the file that the most recent
    /// save overwrote.
    /// </summary>
    private const string BACKUP_SAVE = "Backup";
    /// <summary>
    /// Key under which GetUniqueSaveName caches its value, among the persistent entries of the
    /// current state.
    /// </summary>
    private const string uniqueSaveNameID = "uniqueSaveName";
    /// <summary>
    /// Empty means no save: LoadSaveState returns a fresh state and SaveSaveState writes nothing.
    /// </summary>
    private static string _currentSaveName = string.Empty;


    #region Write save variables
    /// <summary>
    /// Awake and the fade methods use this without a null check, so it must be assigned.
    /// </summary>
    public Image icon;
    public float iconFadeInTime = 1f;
    public float iconFadeOutTime = 2f;

    #endregion



    #region Loading and Saving behaviours

    private static string SavePath(string saveName)
    {
        // For example, "Slot1" maps to persistentDataPath + "/Slot1.banana".
        return Application.persistentDataPath + "/" + saveName + ".banana";
    }

    public static void SetCurrentSaveName(string saveName)
    {
        _currentSaveName = saveName;
    }

    private static string MakeUniqueSaveName(string saveName)
    {
        // Appends the local time in the round-trip "o" format, the same suffix that
        // BackupBelongsTo parses back.
        return saveName + DateTime.Now.ToString("o");
    }

    public static string GetCurrentSaveName()
    {
        return _currentSaveName;
    }

    public static string GetUniqueSaveName()
    {
        // Stored as a persistent entry, so it is generated once and later calls return the same
        // string even after the current name changes.
        if (!instance.Has(uniqueSaveNameID)) {
            instance.Set(uniqueSaveNameID, MakeUniqueSaveName(_currentSaveName), false);
        }
        return (string)instance.Get(uniqueSaveNameID);
    }

    public static void RemoveSave(string saveName)
    {
        File.Delete(SavePath(saveName));
    }

    public static bool HasSave(string saveName)
    {
        return File.Exists(SavePath(saveName));
    }

    private static bool BackupBelongsTo(SaveState state, string saveName)
    {
        object id;
        DateTime stamp;
        string s = state.savedObjects.TryGetValue("uniqueSaveID", out id) ? id as string : null;
        // True only when the ID starts with saveName and the rest parses as a round-trip date, the
        // form SaveSaveState writes when it first creates a file.
        return s != null && s.StartsWith(saveName) && DateTime.TryParse(s.Substring(saveName.Length), null, System.Globalization.DateTimeStyles.RoundtripKind, out stamp);
    }

    [Serializable]
    public class SaveState
    {
        /// <summary>
        /// Both dictionaries are serialized with the object, so temporary entries are written to
        /// the file too unless ClearTemporary empties them first.
        /// </summary>
        public Dictionary<string, object> savedObjects;
        public Dictionary<string, object> temporarelySavedObjects;

        public SaveState()
        {
            savedObjects = new Dictionary<string, object>();
            temporarelySavedObjects = new Dictionary<string, object>();
        }
    }

    public static SaveState LoadSaveState(string saveName)
    {
        SaveState state = new SaveState();

        // A missing file or an empty name gives an empty state rather than an error.
        if (!HasSave(saveName) || saveName == string.Empty) {
            return state;
        }


        string savePath = SavePath(saveName);

        BinaryFormatter formatter = new BinaryFormatter();
        FileStream file = File.Open(savePath, FileMode.Open);

        try {
            state = (SaveState)formatter.Deserialize(file);

            file.Close();
        } catch (Exception e) {
            file.Close();
            // The unreadable main file is deleted before the backup is tried, so a later load
            // finds no main file.
            File.Delete(savePath);
            Debug.LogException(e);
            Debug.LogWarning("Could not load file " + savePath + ", Has Backup: " + HasSave(BACKUP_SAVE));

            // if can't load, then try to load from backup file
            if (HasSave(BACKUP_SAVE)) {
                savePath = SavePath(BACKUP_SAVE);

                file = File.Open(savePath, FileMode.Open);
                try {
                    state = (SaveState)formatter.Deserialize(file);

                    file.Close();

                    Debug.Log("Game loaded from backup " + savePath);
                } catch (Exception e2) {
                    file.Close();
                    File.Delete(savePath);
                    Debug.LogException(e2);
                    Debug.LogWarning("Could not load backup file " + savePath);
                    // If the backup is also unreadable, it is deleted as well and its own
                    // exception propagates.
                    throw;
                }
                if (!BackupBelongsTo(state, saveName)) {
                    Debug.LogWarning("Backup file " + savePath + " does not belong to " + saveName);
                    // This rethrows the original load exception; the unrelated backup stays on
                    // disk.
                    throw;
                }
            } else {
                throw;
            }
        }

        return state;
    }

    public static void SaveSaveState(string saveName, SaveState state)
    {
        if (saveName == string.Empty) {
            return;
        }

        string savePath = SavePath(saveName);
        bool lastSaveFileExists = false;

        // If there's already a save file, then copy it to use it as backup
        if (HasSave(saveName)) {
            try {
                // The existing file becomes the backup before it is overwritten, so a failed write
                // still leaves the previous version recoverable.
                File.Copy(savePath, SavePath(BACKUP_SAVE), true);
                lastSaveFileExists = true;
            } catch (Exception e) {

                Debug.LogWarning("Could not create backup file " + SavePath(BACKUP_SAVE) + " for " + savePath);
                Debug.LogException(e);
            }
        } else {
            // Only a save with no existing file gets a new uniqueSaveID; later saves keep the ID
            // that the loaded state already carries.
            state.savedObjects["uniqueSaveID"] = saveName + DateTime.Now.ToString("o");
        }

        try {
            // Save file
            BinaryFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates any existing file.
            FileStream file = File.Open(savePath, FileMode.Create);
            formatter.Serialize(file, state);
            file.Close();
            Debug.Log("Game saved in " + savePath + "\n" + state.savedObjects);
        } catch (Exception e) {
            Debug.LogException(e);
            Debug.LogWarning("Could not save file " + savePath);
            // Once a backup exists, the write error is only logged, and the next load's corruption
            // fallback is relied on instead.
            if (lastSaveFileExists) {
                Debug.LogWarning("Expecting for backup to work when loading");
            } else {
                throw;
            }
        }
    }

    private void Load()
    {
        // The file is read at most once per instance, using the save name current at that moment.
        if (_loaded == false) {
            _loaded = true;
            _currentState = LoadSaveState(_currentSaveName);
        }
    }

    public void Save()
    {
        TurnIconOn();

        // The write runs synchronously between the two icon calls, so the fade-out is only queued
        // here.
        SaveManager.SaveSaveState(_currentSaveName, _currentState);

        TurnIconOff();
    }
    #endregion

    #region Set and Get Things
    /// <summary>
    /// The same key can sit in both dictionaries; Get returns the persistent one.
    /// </summary>
    public void Set(string uniqueID, object obj, bool temporary = false)
    {
        if (!_loaded) {
            Load();
        }

        if (temporary) {
            _currentState.temporarelySavedObjects[uniqueID] = obj;
        } else {
            _currentState.savedObjects[uniqueID] = obj;
        }
    }


    public object Get(string uniqueID)
    {
        if (!_loaded) {
            Load();
        }

        // first lets check not temporary objects
        if (_currentState.savedObjects.ContainsKey(uniqueID)) {
            return _currentState.savedObjects[uniqueID];
        }

        if (_currentState.temporarelySavedObjects.ContainsKey(uniqueID)) {
            return _currentState.temporarelySavedObjects[uniqueID];
        }


        // A missing key and a stored null both come back as null; use Has to tell them apart.
        return null;
    }

    public bool Has(string uniqueID)
    {
        if (!_loaded) {
            Load();
        }
        return _currentState.savedObjects.ContainsKey(uniqueID) || _currentState.temporarelySavedObjects.ContainsKey(uniqueID);
    }

    public bool Has(string uniqueID, bool temporary)
    {
        if (!_loaded) {
            Load();
        }

        if (temporary) {
            return _currentState.temporarelySavedObjects.ContainsKey(uniqueID);
        } else {
            return _currentState.savedObjects.ContainsKey(uniqueID);
        }
    }
    #endregion

    #region icon Behaviours
    private Tweener _iconFadeTweener;

    private void TurnIconOn()
    {
        if (_iconFadeTweener != null) {
            // Stops any running fade, so a save during a fade-out restarts the fade-in from the
            // current alpha. SetUpdate(true) runs the tween on unscaled time, so it still plays
            // when timeScale is 0.
            _iconFadeTweener.Kill();
        }

        icon.gameObject.SetActive(true);
        _iconFadeTweener = icon.DOFade(1, iconFadeInTime).SetUpdate(true);
    }

    private void TurnIconOff()
    {
        if (_iconFadeTweener != null && !_iconFadeTweener.IsComplete()) {
            // While the fade-in runs, its completion callback is set to this method, so the
            // fade-out starts only after the fade-in finishes.
            _iconFadeTweener.OnComplete(TurnIconOff);
            return;
        }

        _iconFadeTweener = icon.DOFade(0, iconFadeOutTime).OnComplete(IconFadeOutComplete).SetUpdate(true);
    }

    private void IconFadeOutComplete()
    {
        icon.gameObject.SetActive(false);
        // Cleared so the next TurnIconOn does not kill an already finished tween.
        _iconFadeTweener = null;
    }
    #endregion


    [Button]
    public void ClearTemporary()
    {
        // This only clears memory; the file keeps its temporary entries until the next Save.
        _currentState.temporarelySavedObjects.Clear();
    }

    private bool _loaded = false;
    private SaveState _currentState;


    protected override void Awake()
    {
        base.Awake();

        //make sure the image is transparent, and that it's disabled
        Color newColor = icon.color;
        // The icon starts transparent and hidden, so the first fade-in begins from alpha 0.
        newColor.a = 0;
        icon.color = newColor;
        icon.gameObject.SetActive(false);


        // This loads with the static name as set so far, which is empty, giving an empty state,
        // unless SetCurrentSaveName ran before Awake.
        if (!_loaded) {
            Load();
        }
    }
}
