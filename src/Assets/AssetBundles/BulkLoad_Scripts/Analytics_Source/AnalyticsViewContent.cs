/*
 * Makes a scene object an analytics view entry: it draws its name with IMGUI, and clicking or
 * hovering passes this component to the AnalyticsViewManager singleton's AddShowContent or
 * FastShowContent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dandara.Analytics
{
    public class AnalyticsViewContent : MonoBehaviour, IAnalyticsInfoView, IPointerEnterHandler, IPointerClickHandler
    {
        public virtual void GUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(gameObject.name);
            GUILayout.EndHorizontal();
        }

		public void OnPointerClick(PointerEventData eventData)
		{
            Singleton<AnalyticsViewManager>.instance.AddShowContent(this);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
            Singleton<AnalyticsViewManager>.instance.FastShowContent(this);
        }
    }
}
