/*
 * Defines the serializable records the analytics code sends. Each record can render itself as JSON
 * through JsonUtility and names the form field it belongs under. GeneralInfo wraps any such record
 * together with a PlayInfo snapshot. It stores the inner record as an already-encoded JSON string
 * plus its field name, so records of different types share one shape inside the data array.
 * TransitionInfo, StoryInfo and FeedbackInfo are the types whose counts InfoCounter loads.
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
	
	/// <summary>
	/// Plain float copy of a Vector3, so it can be nested in these serializable structs.
	/// </summary>
	[Serializable]
	public struct SerializableVector3 { 
		public float x, y, z;
		
		public static SerializableVector3 FromVector3(UnityEngine.Vector3 vec) {
			return new SerializableVector3 {x = vec.x, y = vec.y, z = vec.z};
		}
	}
    

    [Serializable]
    public struct UserInfo : ISendableInfo
    {
        public string device_uid;
        public string slot_id;

        /// <summary>
        /// Form field name used when this record is posted on its own, as in MakePostRequestGet or
        /// as the user field of MakePostRequest.
        /// </summary>
        public string postParameterName { get { return "user_info"; } }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            return string.Format("[Player: {0}-{1}]", device_uid, slot_id);
        }
    }

	
	[Serializable]
	public struct PlayInfo : ISendableInfo
    {
		public string app_version;
		public string play_time;
        public string datetime;
		public SerializableVector3 positionObj;
        public string position;
		public int health;
        public int maxHealth;
		public int money;
        public float ammo;

        public string postParameterName { get { return "play_info"; } }

        public string toJSON()
        {
            // position is refreshed only here; serializing a struct that contains this one, such
            // as GeneralInfo, copies the field as it was last set rather than calling this method.
            position = JsonUtility.ToJson(positionObj);
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            return string.Format("[PLAY Version: {0}, PlayTime: {1}, datetime: {2}. Pos:{3}, health:{4}, money:{5}, ammo:{6}.]",
                app_version, play_time, datetime, position, health, money, ammo);
        }
    }
	
	[Serializable]
	public struct GeneralInfo : ISendableInfo
    {
		public PlayInfo play_info;
        public string info_data;
        public string info_type;

		/// <summary>
		/// info is serialized at construction, so later changes to it are not reflected; info_data
		/// ends up as a JSON string nested inside the outer JSON.
		/// </summary>
		public GeneralInfo(PlayInfo play, ISendableInfo info) {
			play_info = play;
            info_data = info.toJSON();
            info_type = info.postParameterName;
		}

        public string postParameterName { get { return "data"; } }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            return "{" + play_info.ToString() + " - " + info_type + ":" + info_data + "}";
        }
    }
	
    #region StructuredInfo
	[Serializable]
	public struct TransitionInfo : ISendableInfo
    {
		public int transition_number;
		public String pre_room;
		public String pos_room;

        public string postParameterName { get { return "transition_info"; } }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            return string.Format("[TRSTN {0}, {1} to {2}]", transition_number, pre_room, pos_room);
        }
    }

	[Serializable]
	public struct StoryInfo : ISendableInfo
    {
		public int story_event_number;
		public int story_event;
		public int quantity;
		public String room;

        public string postParameterName { get { return "story_info"; } }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            // story_event is stored as an int and cast to StoryEvent only for display.
            return string.Format("[STORY {0} -> {1} in room {2}]", story_event_number, ((StoryEvent)story_event).ToString(), room);
        }
    }

	[Serializable]
	public struct FeedbackInfo : ISendableInfo
    {
		public int feedback_number;
		public String feedback_text;
		public String feedback_value;
        public string room;

        public string postParameterName { get { return "feedback_info"; } }

        public string toJSON()
        {
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            return string.Format("[FEEDB {0}: '{1}', {2} in {3}]", feedback_number, feedback_text, feedback_value, room);
        }
    }

    #endregion
}
