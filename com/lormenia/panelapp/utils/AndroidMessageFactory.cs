/*
 * Builds the navigation-bar messages for the Android message hub, one factory method per message
 * type. Each call returns a new Message holding only its type and no payload, so receivers act on
 * the type alone. SettingsFragment, for one, sends the refresh-settings message to the console
 * navigation bar.
 */
using CoreLibrary.App;
using CoreLibrary.App.MessageSystem;

namespace com.lormenia.panelapp.utils
{
    public static class AndroidMessageFactory
    {
        public static Message CreateNavigationBarShowDeviceLogging()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarShowDeviceLogging).Build();
        }

        public static Message CreateNavigationBarShowWebView()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarShowWebView).Build();
        }

        public static Message CreateNavigationBarRefreshWebView()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarRefreshWebView).Build();
        }

        public static Message CreateNavigationBarShowSettings()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarShowSettings).Build();
        }

        public static Message CreateNavigationBarLoadWebViewUrl()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarLoadWebViewUrl).Build();
        }

        public static Message CreateNavigationBarRefreshSettings()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarRefreshSettings).Build();
        }

        public static Message CreateNavigationBarSendDeviceLog()
        {
            return Message.Builder.Start(MessageType.AndroidNavigationBarSendDeviceLog).Build();
        }
    }
}
