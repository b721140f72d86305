/*
 * Forwards log calls to the Android system log under one fixed tag.
 */
using System;
using Android.Util;
using CoreLibrary.App;

namespace com.lormenia.panelapp
{
    public class AndroidLogger : IMobileLogger
    {
        private const string Tag = "Panel.Mobile";

        public void PrintInfo(string msg)
        {
            Log.Info(Tag, msg);
        }

        public void PrintError(string msg)
        {
            Log.Error(Tag, msg);
        }

        public void PrintError(string msg, Exception e)
        {
            // Appends the stack trace after the message; the exception's own message and type are
            // not written.
            Log.Error(Tag, $"{msg} :\n{e.StackTrace}");
        }

        public void PrintWarning(string msg)
        {
            Log.Warn(Tag, msg);
        }
    }
}
