/*
 * Records IDs in a static set that every instance shares, so one object can mark an ID and another
 * object with the same idToSave can check it. The set lives only in memory until ClearRecords
 * empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaythroughOnlySaver : MonoBehaviour
{
    public static HashSet<string> SavedIDs = new HashSet<string>();

    public string idToSave;

    public static void ClearRecords()
    {
        SavedIDs.Clear();
    }

    public void SaveID()
    {
        SavedIDs.Add(idToSave);
    }

    public bool HasSavedID()
    {
        return SavedIDs.Contains(idToSave);
    }
}
