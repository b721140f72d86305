/*
 * Static console logging hooks. Every method here has an empty body, so calls such as the one from
 * EventLogger.LogBuilder.Log return without producing output.
 */
using System;
using System.Diagnostics;

namespace CoreLibrary.App.Logging
{
	public static class ConsoleLogger
	{
        public static void Info(string msg) {
        }

        public static void EventLog(string msg) {          
        }

        public static void LifeCycle(string lifeCycleName, string msg) {
        }

        public static void LifeCycle(object lifeCycleObject, string msg) {          
        }

        public static void Warning(string msg) {            
        }

        public static void Error (string msg) { 
        }

        public static void Error (string msg, Exception e) { 
        }
	}
}
