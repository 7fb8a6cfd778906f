/*
 * Keeps a running count of analytics records for each type and copies each count into the save
 * system, so numbering continues across sessions. The constructor loads the stored counts for the
 * listed types. CountAndGet then hands out the current number and saves the next one. Both paths
 * skip saving when no SaveManager instance exists.
 */
using System;
using System.Collections.Generic;
using Dandara.Analytics;
using UnityEngine;

namespace Dandara.Analytics
{
    class InfoCounter
    {
        const string prefix = "Counter_";
        const string dictionarySaveName = "analyticsCounter";
        /// <summary>
        /// Load reads back only these types; other types are still counted and saved by
        /// CountAndGet, but they restart from zero after a reload.
        /// </summary>
        static Type[] typesToSaveAndLoad = new Type[]
        {
            typeof(TransitionInfo),
            typeof(StoryInfo),
            typeof(FeedbackInfo)
        };

        Dictionary<Type, int> counter;

        public InfoCounter()
        {
            counter = new Dictionary<Type, int>(typesToSaveAndLoad.Length);
            Load();
        }

        public int CountAndGet(Type infoType)
        {
            if (!counter.ContainsKey(infoType))
            {
                counter[infoType] = 0;
            }
            // Returns the value before the increment but saves the incremented one: a stored 3
            // makes this call return 3 and write 4, so the next session starts at 4.
            int toSave = counter[infoType]++;
            var saveManager = PersistentSingleton<SaveManager>.instance;
            if(saveManager != null)
            {
                saveManager.Set(GetSaveID(infoType), counter[infoType], false);
            }
            return toSave;
        }

        public void Load()
        {
            var saveManager = PersistentSingleton<SaveManager>.instance;
            if(saveManager == null)
            {
                return;
            }
            foreach (var type in typesToSaveAndLoad)
            {
                var obj = saveManager.Get(GetSaveID(type));
                if(obj != null)
                {
                    Debug.LogFormat("For {0} is {1}", type, (int)obj);
                    counter[type] = (int)obj;
                } else
                {
                    Debug.LogFormat("Nothing for {0}", type);
                }
            }
        }

        string GetSaveID(Type type)
        {
            return prefix + type.ToString();
        }
    }
}
