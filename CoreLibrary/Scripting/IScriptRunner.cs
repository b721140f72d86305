/*
 * Runs full or short scripts on a ScriptEngine, saves a result string per event name, handles
 * script exceptions, and can be released.
 */
using System;

namespace CoreLibrary.Scripting
{
    public interface IScriptRunner
    {
		ScriptEngine Engine { get; }

        void ExecuteFullScript(string script);

		void ExecuteShortScript(string script);

        void SaveReturnValue(string eventName, string result);

		void HandleExceptions(Exception e);

        void Release();
    }
}
