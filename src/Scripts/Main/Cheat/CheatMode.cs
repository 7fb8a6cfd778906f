/*
 * Keeps the cheat-mode flag in player preferences through PlayerPrefsManager, stored as 1 or 0
 * under one key. The setter raises OnCheatModeChange only when the new value differs from the
 * stored one.
 */
using UnityEngine;

namespace Dandara.Cheat
{
    public static class CheatMode
    {

        public delegate void DelOnCheatModeChange(bool cheatModeIsOn);

        public static event DelOnCheatModeChange OnCheatModeChange;

        private static string key = "CheatMode";

        public static bool IsInCheatMode
        {
            get
            {
                // Any stored value above zero counts as on, and a missing key reads as the default
                // 0.
                return PersistentSingleton<PlayerPrefsManager>.instance.GetInt(key, 0) > 0;
            }
            set
            {
                // The event fires before the new value is written, so a handler that reads
                // IsInCheatMode still sees the old value. Setting the same value again raises
                // nothing but still rewrites the key.
                if(value != IsInCheatMode)
                {
                    if(OnCheatModeChange != null)
                    {
                        OnCheatModeChange(value);
                    }
                }

                if(value)
                {
                    PersistentSingleton<PlayerPrefsManager>.instance.SetInt(key, 1);
                }
                else
                {
                    PersistentSingleton<PlayerPrefsManager>.instance.SetInt(key, 0);
                }
            }
        }
    }
}
