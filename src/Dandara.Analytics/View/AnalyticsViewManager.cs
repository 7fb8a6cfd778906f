/*
 * Runs an analytics viewer over the game map. On start it marks every child map room explored,
 * resizes the map, and can fetch data straight away. A fetch sends the user, play and transition
 * filters, plus any extra sendables, through ServerCommunication as a coroutine, with
 * OnRequestSuccess as the success callback. That callback parses the JSON into output, and
 * UpdateFromLocal then destroys every earlier view and builds new ones according to viewOptions.
 * OnGUI draws refresh buttons, the options, the general info, one fast-view slot and a list of
 * persistent content panels.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dandara.Analytics;
using UnityEngine;
using UnityEngine.Networking;

namespace Dandara.Analytics
{
    public class AnalyticsViewManager : Singleton<AnalyticsViewManager> {
        public Map map;

        [Header("Layout")]
        public AnalyticsTransitionView transitionViewPrefab;
        public AnalyticsTransitionView quitViewPrefab;
        public AnalyticsRoomView roomViewPrefab;

        [Header("Options")]
        public ViewOptions viewOptions;
        
        [Header("Filters")]
        public UserFilter userFilter;
        public PlayFilter playFilter;
        public TransitionFilter transitionFilter;

        [ReadOnly]
        public ViewServerOutput output;

        /// <summary>
        /// Holds both transition and quit views, and is emptied and destroyed on each rebuild.
        /// </summary>
        private List<AnalyticsTransitionView> _contentViews;
        /// <summary>
        /// Keyed by room name so that room info and feedback entries for the same room share one
        /// view.
        /// </summary>
        private Dictionary<string, AnalyticsRoomView> _roomViews;

        /// <summary>
        /// Persistent panels drawn every OnGUI until removed; _fastShowContent is a single slot
        /// that each FastShowContent call overwrites.
        /// </summary>
        private List<AnalyticsViewContent> _showContent;
        private AnalyticsViewContent _fastShowContent;

        public bool viewOnStart = true;

        private void OnGUI() {
            GUILayout.BeginVertical("Box");
            GUILayout.BeginHorizontal();
            GUILayout.Label("Filters:");
            if (GUILayout.Button("Update From Network")) {
                UpdateFromNetowk();
            }
            if (GUILayout.Button("Update From Local")) {
                UpdateFromLocal();
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Options:");
            viewOptions.GUI();
            GUILayout.EndHorizontal();

            GUILayout.Label("General Info Result:");
            output.general_info.GUI();
            GUILayout.EndVertical();

            GUILayout.BeginHorizontal();
            if (_fastShowContent != null) {
                GUILayout.BeginVertical("Box");
                if (GUILayout.Button("Remove (Fast view)")) {
                    _fastShowContent = null;
                } else {
                    _fastShowContent.GUI();
                }
                GUILayout.EndVertical();
            }

            // Runs backwards so that a Remove click, which deletes the current item, does not
            // shift the indices still to be visited; the most recently added panel is drawn first.
            for (int i = _showContent.Count - 1; i >= 0; i--) {
                var content = _showContent[i];
                GUILayout.BeginVertical("Box");
                if (GUILayout.Button("Remove (Persistent)")) {
                    RemoveShowContent(content);
                }
                content.GUI();
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
        }

        // Use this for initialization
        void Start () {
            // UpdateFromLocal and OnGUI use these collections, which are created only here.
            _contentViews = new List<AnalyticsTransitionView>(100);
            _roomViews = new Dictionary<string, AnalyticsRoomView>(100);
            _showContent = new List<AnalyticsViewContent>();
            map = GetComponentInChildren<Map>();

            // Make whole map explored.
            var mr = GetComponentsInChildren<MapRoom>();
            // Rooms are marked explored before ResizeMap is called.
            foreach (var item in mr) {
                item.SetExplored(true, true);
            }
            map.ResizeMap();
            if (viewOnStart) {
                UpdateFromNetowk();
            }
        }

        [Button]
        public void UpdateFromNetowk() {
            Request(OnRequestSuccess);
        }

        void Request(DelTreatComResult onSuccess, params ISendableInfo[] sendables) {
            var sendablesList = new List<ISendableInfo>(sendables.Length + 2);
            // The three filters always come first, followed by any extra sendables in the order
            // given.
            sendablesList.Add(userFilter);
            sendablesList.Add(playFilter);
            sendablesList.Add(transitionFilter);
            foreach (var item in sendables) {
                sendablesList.Add(item);
            }
            UnityWebRequest post = ServerCommunication.MakePostRequestGet(sendablesList);
            StartCoroutine(ServerCommunication.SendAsync(post, onSuccess, null));
        }

        public void OnRequestSuccess(string serverOutput) {
            // Replaces the whole previous result rather than merging into it, then rebuilds every
            // view from it.
            output = JsonUtility.FromJson<ViewServerOutput>(serverOutput);
            UpdateFromLocal();
        }

        [Button]
        public void UpdateFromLocal() {
            // The loop ends only because Pop shrinks the list; each popped view's GameObject is
            // destroyed.
            while (_contentViews.Count > 0) {
                var content = _contentViews.Pop();
                Destroy(content.gameObject);
            }

            // Keys are copied to an array because writing into the dictionary while enumerating
            // its Keys would break the enumeration; the dictionary is then replaced by a new one.
            foreach (var key in _roomViews.Keys.ToArray()) {
                Destroy(_roomViews[key].gameObject);
                _roomViews[key] = null;
            }
            _roomViews = new Dictionary<string, AnalyticsRoomView>();

            if (viewOptions.showTransitions) {
                foreach (var transition in output.transition_info) {
                    // Entries whose pre_room is "InitGame" get no view.
                    if (transition.pre_room != "InitGame") {
                        var view = Instantiate(transitionViewPrefab);
                        view.SetTransitionInfo(transition, output.general_info, map);
                        _contentViews.Add(view);
                    }
                }
            }

            if (viewOptions.showQuits) {
                foreach (var quit in output.quit_transition_info) {
                    if (quit.pre_room != "InitGame") {
                        var view = Instantiate(quitViewPrefab);
                        view.SetTransitionInfo(quit, output.general_info, map);
                        _contentViews.Add(view);
                    }
                }
            }

            // Room views are made lazily, so a feedback entry for a room missing from room_info
            // still gets a view, just without SetRoomInfo.
            if (viewOptions.showRooms) {
                foreach (var room in output.room_info) {
                    var view = GetViewForRoom(room.room);
                    view.SetRoomInfo(room);
                }
                foreach (var feedback in output.feedback_by_type_info) {
                    var view = GetViewForRoom(feedback.room);
                    view.AddFeedbackByTypeInfo(feedback);
                }
            }
        }

        /// <summary>
        /// The first call for a room name instantiates the prefab and calls SetRoom; later calls
        /// for that name return the same instance until UpdateFromLocal clears the map.
        /// </summary>
        AnalyticsRoomView GetViewForRoom(string room) {
            if (!_roomViews.ContainsKey(room)) {
                _roomViews[room] = Instantiate(roomViewPrefab);
                _roomViews[room].SetRoom(room, map, viewOptions);
            }
            return _roomViews[room];
        }

        /// <summary>
        /// Content already shown persistently is not put in the fast slot, so it is never drawn
        /// twice.
        /// </summary>
        public void FastShowContent(AnalyticsViewContent content) {
            if (!_showContent.Contains(content)) {
                _fastShowContent = content;
            }
        }

        /// <summary>
        /// Duplicates are ignored, and the fast slot is cleared if it held this same content.
        /// </summary>
        public void AddShowContent(AnalyticsViewContent content) {
            if (!_showContent.Contains(content)) {
                _showContent.Add(content);
            }
            //Remore on add too.
            if (_fastShowContent == content) {
                _fastShowContent = null;
            }
        }

        /// <summary>
        /// Content that is not in the list is ignored.
        /// </summary>
        public void RemoveShowContent(AnalyticsViewContent content) {
            if (_showContent.Contains(content)) {
                _showContent.Remove(content);
            }
        }
    }
}
