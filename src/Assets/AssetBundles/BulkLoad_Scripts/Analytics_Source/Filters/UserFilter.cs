/*
 * Holds room, play-time, date-time and app-version bounds as plain strings, defaulting to "*" or
 * extreme values; toJSON serializes only the public fields with JsonUtility, posted under
 * "user_filter".
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
    [Serializable]
    public class UserFilter : ISendableInfo
    {
        [SceneInfo]
        public string room_achieved = "*";

        public string min_play_time = "00:00:00";
        public string max_play_time = "99:99:99";
        public string min_datetime = "0000-00-00 00:00:00";
        public string max_datetime = "9999-99-99 99:99:99";

        public string app_version = "*";

        public string postParameterName { get { return "user_filter"; } }
        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
