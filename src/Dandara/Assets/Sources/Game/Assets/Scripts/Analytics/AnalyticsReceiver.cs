/*
 * Shared analytics types: a callback taking a result string, a GUI view hook, feedback categories,
 * an interface for data posted as JSON under a parameter name, and a serializable struct holding
 * arrays of server results plus one general record.
 */
using UnityEngine;
using System;

namespace Dandara.Analytics
{
    public delegate void DelTreatComResult(string result);

    public interface IAnalyticsInfoView
    {
        void GUI();
    }

    public enum FeedbackType
    {
        HAPPY, SAD, ANGRY, TEXT, BUG
    }

    public interface ISendableInfo
    {
        string postParameterName { get;}
        string toJSON();
    }

    [Serializable]
    public struct ViewServerOutput
    {
        public TransitionInfoReturn[] transition_info;

        public TransitionInfoReturn[] quit_transition_info;

        public FeedbackByTypeInfoReturn[] feedback_by_type_info;

        public RoomInfoReturn[] room_info;

        public GeneralInfoReturn general_info;

    }
}
