// Scene content for the analytics viewer (the developers' scene, not in the game's build order): AnalyticsViewManager
// with the map of the rooms under it, the arrow and room view prefabs it lays over the map, and the inspector's options
// and filters. Also whether the game scene's AnalyticsManager buffers and uploads.
using Dandara.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        public const string AnalyticsView = "AnalyticsView";

        /// <summary>AnalyticsManager.doesActuallySaveAndSend in the game scene: on only when the user points the game at an
        /// analytics server (DANDARA_ANALYTICS_URL set before the start).</summary>
        public static bool analyticsUploads;

        public static void BuildAnalyticsView()
        {
            GameObject go = Build.Object("AnalyticsViewManager", null, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Canvas>();

            GameObject mapGo = Build.Object("Map", go.transform, typeof(RectTransform));
            var map = mapGo.AddComponent<Map>();
            map.changeOrderContainer = (RectTransform)Build.Object("Rooms", mapGo.transform, typeof(RectTransform)).transform;
            map.mapContent = map.changeOrderContainer;
            map.initialRoom = MapRoomFor(RoomCamp, "Map.Village.Camp", mapGo.transform, new Vector2(0f, 0f));
            MapRoomFor(RoomRoad, "Map.Village.Road", mapGo.transform, new Vector2(120f, 0f));

            var viewer = go.AddComponent<AnalyticsViewManager>();
            viewer.transitionViewPrefab = TransitionViewPrefab("TransitionView");
            viewer.quitViewPrefab = TransitionViewPrefab("QuitView");
            GameObject room = PlayerLoop.CreatePrefab("RoomView");
            room.AddComponent<RectTransform>();
            room.AddComponent<Image>();
            viewer.roomViewPrefab = room.AddComponent<AnalyticsRoomView>();
            viewer.viewOptions = new ViewOptions { showTransitions = true, showQuits = true, showRooms = true };
            viewer.viewOptions.roomViewStyle = AnalyticsRoomView.RoomViewStyle.HealthLost;
            viewer.viewOptions.roomRedValue = -3f;
            viewer.viewOptions.roomWhiteValue = 0f;
            viewer.userFilter = new UserFilter();
            viewer.playFilter = new PlayFilter();
            viewer.transitionFilter = new TransitionFilter();
            go.SetActive(true);
        }

        /// <summary>An arrow: a UIArrow over its image.</summary>
        private static AnalyticsTransitionView TransitionViewPrefab(string name)
        {
            GameObject go = PlayerLoop.CreatePrefab(name);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<UIArrow>();
            return go.AddComponent<AnalyticsTransitionView>();
        }
    }
}
