/*
 * Holds a serializable pair of scene-name fields, both defaulting to "*"; toJSON turns the public
 * fields into JSON, posted under the "transition_filter" name.
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
    [Serializable]
    public class TransitionFilter : ISendableInfo
    {
        [SceneInfo]
        public string pre_room = "*";
        [SceneInfo]
        public string pos_room = "*";

        public string postParameterName { get { return "transition_filter"; } }
        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
