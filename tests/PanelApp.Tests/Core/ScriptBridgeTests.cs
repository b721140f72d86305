/*
 * Exercises the script bridge. Each test builds a JintScriptRunner whose engine has two listeners:
 * a void listener "updateLoginStatus" that takes a string, an int and a string and appends them to
 * _calls joined by '|', and a returning listener "twice" that doubles a double. Bridge URLs go
 * through ScriptEngineExecutionHelper.ProcessScriptUrl and script text goes through
 * ExecuteShortScript, and both routes are expected to reach the same listeners. Parameter failures
 * are not thrown back to the test; LastError reads them from the newest error entry in the event
 * log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data;
using CoreLibrary.Scripting;
using Xunit;

namespace PanelApp.Tests.Core
{
    public class ScriptBridgeTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test starts with an empty
        /// list.
        /// </summary>
        readonly List<string> _calls = new List<string>();

        JintScriptRunner Runner()
        {
            CorePlatform.Start();
            var runner = new JintScriptRunner();
            // The parameters convert by position, in the order given: String, then Int32, then
            // String. So the URL's "12" arrives as an int and prints as 12.
            runner.Engine.AddEventListener("updateLoginStatus",
                def => _calls.Add($"{def.GetParam(0)}|{def.GetParam(1)}|{def.GetParam(2)}"),
                FunctionParamDef.Builder.Start().AddDef<String>().AddDef<Int32>().AddDef<String>().Build());
            // The result is returned as a string, so funcVar('twice', [21]) yields "42", and the
            // script passes that on as the first argument.
            runner.Engine.AddReturnEventListener("twice", def => ((double)def.GetParam(0) * 2).ToString(),
                FunctionParamDef.Builder.Start().AddDef<double>().Build());
            return runner;
        }

        /// <summary>
        /// Only the Exception text of the first displayable Error entry is read. Tests only check
        /// that it contains the expected exception type name.
        /// </summary>
        static string LastError() => new EventLogDataManager().GetDisplayableEventLogs()
            .Where(l => l.Type == Lormenia.Panel.Mobile.Common.CommonConstants.EventLogType.Error).Select(l => l.Exception).FirstOrDefault();

        [Fact]
        public void BridgeUrlsAndScriptsCallRegisteredFunctions()
        {
            var runner = Runner();
            // The payload is URI-escaped so the '?' inside the third argument does not break the
            // query string. The recorded call keeps the '?' intact.
            Assert.True(ScriptEngineExecutionHelper.ProcessScriptUrl(
                "lormeniamobilebridge://updateLoginStatus?data=" + Uri.EscapeDataString("[\"loggedin\",\"12\",\"ann?\"]") + "&return=false&_='v'", runner));
            // A URL that is not a bridge URL is reported as not handled.
            Assert.False(ScriptEngineExecutionHelper.ProcessScriptUrl("https://portal.example/page", runner));

            runner.ExecuteShortScript("func('updateLoginStatus', ['loggedout', 3, 'bob']); var r = funcVar('twice', [21]); func('updateLoginStatus', [r, 0, '']);");
            Assert.Equal(new[] { "loggedin|12|ann?", "loggedout|3|bob", "42|0|" }, _calls);
        }

        [Fact]
        public void MissingMistypedAndUndefinedParametersAreReportedToTheRunner()
        {
            var runner = Runner();
            // Supplies one of the three declared parameters.
            ScriptEngineExecutionHelper.ProcessScriptUrl("lormeniamobilebridge://updateLoginStatus?data=[\"loggedin\"]&return=false&_='v'", runner);
            Assert.Contains(nameof(MissingScriptParameterException), LastError());

            // 'x' cannot convert to the Int32 second parameter.
            runner.ExecuteShortScript("func('updateLoginStatus', ['loggedin', 'x', 'ann']);");
            Assert.Contains(nameof(ScriptParameterTypeMismatchException), LastError());

            ScriptEngineExecutionHelper.ProcessScriptUrl("lormeniamobilebridge://updateLoginStatus?data=undefined&return=false&_='v'", runner);
            Assert.Contains(nameof(ScriptParameterUndefinedException), LastError());
            // None of the three bad calls reached the listener.
            Assert.Empty(_calls);
        }
    }
}
