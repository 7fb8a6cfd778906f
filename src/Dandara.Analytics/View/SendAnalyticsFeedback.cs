/*
 * Queues a feedback entry with AnalyticsManager and then plays an optional visual effect. The
 * effect copies its sprite, color and position from the configured sources when they are set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Analytics
{
    public class SendAnalyticsFeedback : MonoBehaviour
    {

        public InputField whereToGetTextFrom;
        public string textToSend = string.Empty;

        public FeedbackType feedbackToSend = FeedbackType.TEXT;

        [Header("Feedback")]
        public VFX feedback;
        public Transform vfxSpawnPosition;
        public Image copyImageFeedbackFrom;

        public void Send()
        {
            // The feedback is only prepared for later sending here; the effect plays right away
            // either way.
            PersistentSingleton<AnalyticsManager>.instance.PrepareToSendFeedbackLater(feedbackToSend, GetFeedbackText());
            SendFeedback();
        }

        string GetFeedbackText()
        {
            // A non-empty textToSend wins; otherwise the input field's text is used, or an empty
            // string when no field is assigned.
            return (textToSend != string.Empty) ? textToSend : ((whereToGetTextFrom != null) ? whereToGetTextFrom.text : string.Empty);
        }

        void SendFeedback()
        {
            if (feedback != null)
            {
                if (copyImageFeedbackFrom != null)
                {
                    feedback.CopyRenderer(copyImageFeedbackFrom.sprite, copyImageFeedbackFrom.color);
                }
                if (vfxSpawnPosition != null)
                {
                    feedback.transform.position = vfxSpawnPosition.position;
                }
                feedback.Play();
            }
        }

        public void SetTextFeedbackType(FeedbackType type)
        {
            feedbackToSend = type;
        }
    }
}
