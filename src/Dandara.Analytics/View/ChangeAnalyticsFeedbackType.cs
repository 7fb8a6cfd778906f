/*
 * Lets a UI element switch the feedback type on a SendAnalyticsFeedback; ChangeTypeOnTrue ignores
 * false, so a toggle turning off leaves the type as it was.
 */
using UnityEngine;

namespace Dandara.Analytics
{
    public class ChangeAnalyticsFeedbackType : MonoBehaviour
    {

        public SendAnalyticsFeedback sender;

        public FeedbackType type;

        public void ChangeType()
        {
            sender.SetTextFeedbackType(type);
        }

        public void ChangeTypeOnTrue(bool set)
        {
            if (set)
            {
                ChangeType();
            }
        }
    }
}
