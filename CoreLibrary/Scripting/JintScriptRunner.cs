/*
 * Hosts a Jint engine whose scripts reach a ScriptEngine's handlers through two globals: func for
 * actions and funcVar for handlers that return a string. Each converts the script's arguments to
 * strings and delegates to ExecuteFunction. Failures are logged instead of reaching the script.
 */
using CoreLibrary.App.Logging;
using CoreLibrary.Scheduler;
using Jint;
using System;
using System.Collections.Generic;
using CoreLibrary.Scripting;
using CoreLibrary.Scripting.Params;

namespace CoreLibrary.Scripting
{
    public class JintScriptRunner : IScriptRunner
    {
        ScriptEngine _engine;
        Jint.Engine _jint;

        public JintScriptRunner()
        {
            _engine = new ScriptEngine();
            _jint = new Engine();
            _jint.SetValue("func", new Action<string, object[]>(ExecuteFunc));
            _jint.SetValue("funcVar", new Func<string, object[], string>(ExecuteFuncVar));
        }

        private void ExecuteFunc(string eventName, object[] args)
        {
            try
            {
                List<string> paramList = new List<string>();
                foreach (var item in args)
                {
                    // Every argument goes through ToString, so numbers arrive as text for the
                    // parameter checks to parse back.
                    paramList.Add(item.ToString());
                }

                _engine.ExecuteFunction(eventName, paramList, false);
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
        }

        private string ExecuteFuncVar(string eventName, object[] args)
        {
            try
            {
                List<string> paramList = new List<string>();
                foreach (var item in args)
                {
                    paramList.Add(item.ToString());
                }

                return _engine.ExecuteFunction(eventName, paramList, true);
            }
            catch (Exception e)
            {
                HandleExceptions(e);
            }
            // A failed returning call gives the script an empty string.
            return "";
        }

        public ScriptEngine Engine
        {
            get { return _engine; }
        }

        public void ExecuteFullScript(string script)
        {
            // Full and short scripts both run on the same engine, so globals they define are
            // shared.
            _jint.Execute(script);
        }

        public void ExecuteShortScript(string script)
        {
            _jint.Execute(script);
        }

        public void Release()
        {
            ConsoleLogger.LifeCycle(this, "Runner released");
        }

        public void HandleExceptions(Exception e)
        {
            // Only logs; no exception is rethrown to the caller.
            EventLogger.AppError("Failed to process script", e);
        }

        public void SaveReturnValue(string eventName, string result)
        {
        }
    }
}
