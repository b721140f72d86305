/*
 * Static factory methods for each hub message the presenters handle. Each method attaches the
 * parameters that the receiving ProcessMessage reads back with Get and a cast. Those casts require
 * ModalMessage to be a string and IsDeviceActivated to be a bool. The private constructor prevents
 * instances, so the class is used only through these methods.
 */
namespace CoreLibrary.App.MessageSystem
{
    public class MessageFactory
    {
        private MessageFactory()
        {
        }

        #region Factory Methods

        public static Message CreateScriptFunctionDisplayModal(string message)
        {
            return Message.Builder.Start(MessageType.ScriptFunctionDisplayModal)
                .AddParam(MessageParamKey.ModalMessage, message)
                .Build();
        }

        public static Message CreateSendLogFail(string message)
        {
            return Message.Builder.Start(MessageType.SendLogFailed)
                .AddParam(MessageParamKey.ModalMessage, message)
                .Build();
        }

        /// <summary>
        /// The flag starts as false. PanelPortalWebPresenter overwrites it with the real answer
        /// only when a view has subscribed, so a sender reads false when nobody is listening.
        /// </summary>
        public static Message CreateScriptFunctionIsSurveyInProgress()
        {
            return Message.Builder.Start(MessageType.ScriptFunctionIsSurveyInProgress)
                .AddParam(MessageParamKey.IsSurveyInProgress, false)
                .Build();
        }

        /// <summary>
        /// Carries no parameters; the message type alone tells the receiver what to do.
        /// </summary>
        public static Message CreatePushMessageStartSurvey()
        {
            return Message.Builder.Start(MessageType.PushMessageStartSurvey)
                .Build();
        }

        public static Message CreateScriptFunctionStartSurvey()
        {
            return Message.Builder.Start(MessageType.ScriptFunctionStartSurvey)
                .Build();
        }

        public static Message CreateActivationFinished(bool result)
        {
            return Message.Builder.Start(MessageType.ActivationFinished)
                .AddParam(MessageParamKey.IsDeviceActivated, result)
                .Build();
        }

        public static Message CreateCheckForBluetooth()
        {
            return Message.Builder.Start(MessageType.CheckForBluetooth)
                .Build();
        }

        public static Message CreateDismissActivityLog()
        {
            return Message.Builder.Start(MessageType.DismissActivityLog)
                .Build();
        }

        #endregion Factory Methods
    }
}
