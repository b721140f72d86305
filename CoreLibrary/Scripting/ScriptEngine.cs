/*
 * Maps event names to native handlers that script hosts call by name with string arguments.
 * Handlers live in two separate tables, one for actions and one for functions that return a
 * string. ExecuteFunction picks the table by the hasReturn flag and validates the arguments
 * against the handler's FunctionParamDef, which stores the parsed values. It then runs the handler
 * with that same definition. Failures surface as ScriptException subclasses, or as dictionary
 * exceptions for unknown names.
 */
using CoreLibrary.App.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoreLibrary.Scripting
{
    /// <summary>
    /// Manages script functions similar as event listeners and reduce code dependeny between script functions and runners
    /// </summary>
    public class ScriptEngine
    {
        /// <summary>
        /// Base class for functions
        /// </summary>
        private class BaseFunction
        {
            /// <summary>
            /// Shared by every call to this function, so each validation overwrites the values left
            /// by the previous call.
            /// </summary>
            private FunctionParamDef _definition;
            
            /// <summary>
            /// Definition
            /// </summary>
            public FunctionParamDef Definition { get { return _definition; } }

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="definition">function definition</param>
            public BaseFunction(FunctionParamDef definition)
            {
                _definition = definition;
            }
        }

        /// <summary>
        /// Script function.
        /// Native implementation of a script function
        /// </summary>
        private class ScriptFunction : BaseFunction
        {
            private Action<FunctionParamDef> _action;
            /// <summary>
            /// The actual function delegated
            /// </summary>
            public Action<FunctionParamDef> Action { get { return _action; } }

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="definition">function definition</param>
            /// <param name="action">function delegate</param>
            public ScriptFunction(FunctionParamDef definition, Action<FunctionParamDef> action)
                : base(definition)
            {
                _action = action;
            }
        }

        /// <summary>
        /// Script function with a return.
        /// Native implementation of a script function that has return value
        /// </summary>
        private class ScriptReturnFunction : BaseFunction
        {
            private Func<FunctionParamDef, string> _action;
            /// <summary>
            /// The actual function delegated
            /// </summary>
            public Func<FunctionParamDef, string> Action { get { return _action; } }

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="definition">function definition</param>
            /// <param name="action">function delegate</param>
            public ScriptReturnFunction(FunctionParamDef definition, Func<FunctionParamDef, string> action)
                : base(definition)
            {
                _action = action;
            }
        }

        /// <summary>
        /// The two tables are independent, so the same name may be registered once in each.
        /// hasReturn decides which one a call reaches.
        /// </summary>
        private Dictionary<string, ScriptFunction> _eventListeners;
        private Dictionary<string, ScriptReturnFunction> _returnEventListeners;

        /// <summary>
        /// Ctor
        /// Just inits the event listeners for this instance
        /// </summary>
        public ScriptEngine()
        {
            // Both tables start empty, so nothing is callable until handlers are added.
            _eventListeners = new Dictionary<string, ScriptFunction>();
            _returnEventListeners = new Dictionary<string, ScriptReturnFunction>();
        }

        /// <summary>
        /// Adds an event listener.
        /// </summary>
        /// <param name="eventName">event name to be add</param>
        /// <param name="eventAction">a delegate for the eventName</param>
        /// <param name="paramDef">param definition (for validation)</param>
        public void AddEventListener(string eventName, Action<FunctionParamDef> eventAction, FunctionParamDef paramDef)
        {
            // Dictionary.Add throws ArgumentException if the name is already registered as an
            // action.
            _eventListeners.Add(eventName, new ScriptFunction(paramDef, eventAction));
        }

        /// <summary>
        /// Adds an event listener.
        /// </summary>
        /// <param name="eventName">event name to be add</param>
        /// <param name="returnEventAction">a delegate for the eventName</param>
        /// <param name="paramDef">param definition (for validation)</param>
        public void AddReturnEventListener(string eventName, Func<FunctionParamDef, string> returnEventAction, FunctionParamDef paramDef)
        {
            // Duplicates throw in the same way, but only within the return table.
            _returnEventListeners.Add(eventName, new ScriptReturnFunction(paramDef, returnEventAction));
        }

        /// <summary>
        /// Removes an event listener for the specific eventName
        /// </summary>
        /// <param name="eventName">event name of an event listener</param>
        public void RemoveEventListener(string eventName)
        {
            // Tries the action table first and touches the return table only when no action had
            // that name. A name registered in both therefore needs two calls to remove fully.
            // Unknown names are ignored.
            if (!_eventListeners.Remove(eventName))
            {
                _returnEventListeners.Remove(eventName);
            }
        }

        /// <summary>
        /// Executes the native implementation of a specific script function.
        /// If unable to find a event with the given name, an exception will be thrown by C# dictionary
        /// Parameters will be validated before calling the function.
        /// If the event is not found, an exception will be thrown by the dictionary.
        /// If the parameters do not match with the definition, exceptions will be thrown.
        /// </summary>
        /// <param name="eventName">event name</param>
        /// <param name="paramList">parameters</param>
        /// <param name="hasReturn">has return function</param>
        public string ExecuteFunction(string eventName, List<string> args, bool hasReturn)
        {
            BaseFunction function = null;

            if (hasReturn)
            {
                // An unregistered name throws KeyNotFoundException here, before any validation.
                function = _returnEventListeners[eventName];
            }
            else
            {
                function = _eventListeners[eventName];
            }

            // Validation must come first because it parses the strings into the definition's
            // slots, which the handler then reads.
            ValidateParameters(eventName, args, function);

            // The second lookup hits the same table chosen above, so the handler receives the
            // definition that was just filled.
            if (hasReturn)
            {
                //execute the return delegate
                return _returnEventListeners[eventName].Action(function.Definition);
            }
            else
            {
                //execute the main delegate
                _eventListeners[eventName].Action(function.Definition);
                return null;
            }
        }

        /// <summary>
        /// Validates script function parameters against the function definition.
        /// </summary>
        /// <param name="eventName">event name (for exception message)</param>
        /// <param name="paramList">a list of parameter string</param>
        /// <param name="function">expected parameters</param>
        private void ValidateParameters(string eventName, List<string> paramList, BaseFunction function)
        {
            // Arguments beyond the definition are ignored; only the first list.Count values are
            // checked. Example: for (Int32, String), ["5","x","y"] passes and drops "y"; ["a","x"]
            // fails at index 0 expecting Int32; ["5"] fails as missing.
            List<IFucntionParam> list = function.Definition.Definitions;
            if (list.Count > paramList.Count)
            {
                // The reported index is the number of arguments received, which is the position of
                // the first missing one. With two expected and one given, it reports index 1.
                throw new MissingScriptParameterException(eventName, paramList.Count);
            }
            for (int index = 0; index < list.Count; index++)
            {
                var def = list[index];
                string value = paramList[index];
                // Check both tests and stores the value, so earlier slots already hold this call's
                // values when a later slot fails.
                if (!def.Check(value))
                {
                    throw new ScriptParameterTypeMismatchException(eventName, index, def.GetParamType());
                }
            }
        }
    }

    /// <summary>
    /// Base class of all script exceptions
    /// </summary>
    public class ScriptException : ApplicationException
    {
        /// <summary>
        /// All script errors share the message shape "Failed to run script [name]. reason".
        /// </summary>
        public ScriptException(string functionName, string reason)
            : base(string.Format("Failed to run script [{0}]. {1}", functionName, reason))
        {
        }
    }

    /// <summary>
    /// Missing parameter
    /// </summary>
    public class MissingScriptParameterException : ScriptException
    {
        public MissingScriptParameterException(string functionName, int index)
            : base(functionName, string.Format("Script parameter at {0} is missing.", index))
        {
        }
    }

    /// <summary>
    /// Type mismatch of the parameter at the given index.
    /// </summary>
    public class ScriptParameterTypeMismatchException : ScriptException
    {
        /// <summary>
        /// The message names the expected type by its short name, e.g. "Expected:Int32".
        /// </summary>
        public ScriptParameterTypeMismatchException(string functionName, int index, Type expected)
            : base(functionName, string.Format("Script parameter type at {0} is invalid. Expected:{1}", index, expected.Name))
        {
        }
    }

    public class ScriptParameterUndefinedException : ScriptException
    {
        /// <summary>
        /// The bridge throws this when the data parameter arrives as the literal text undefined.
        /// </summary>
        public ScriptParameterUndefinedException(string functionName)
            : base(functionName, "Script parameter is undefined.")
        {
        }
    }
}
