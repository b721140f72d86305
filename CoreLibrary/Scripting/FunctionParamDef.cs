/*
 * Describes the typed parameter list of a script function and later holds the values of the last
 * call. A Builder creates one fresh parameter object per AddDef call from a static prototype
 * table. ScriptEngine's validation calls Check on each object, which stores the parsed value, and
 * the function reads those values back by position through GetParam.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.Scripting.Params;

namespace CoreLibrary.Scripting
{
    /// <summary>
    /// A collection of <see cref="IFucntionParam"/>. 
    /// </summary>
    public class FunctionParamDef
    {
        private List<IFucntionParam> _paramDefinitions;
        /// <summary>
        /// List of definitions
        /// </summary>
        public List<IFucntionParam> Definitions
        {
            get { return _paramDefinitions; }
        }

        /// <summary>
        /// Construvtor with just parameter definitions
        /// </summary>
        public FunctionParamDef()
        {
            _paramDefinitions = new List<IFucntionParam>();
        }

        public void AddDefinition(IFucntionParam def)
        {
            _paramDefinitions.Add(def);
        }

        //get parameter value of the given index
        public object GetParam(int index)
        {
            // Returns the value left by the most recent Check on that slot. An index past the
            // number of definitions throws ArgumentOutOfRangeException.
            return _paramDefinitions[index].GetValue();
        }

        /// <summary>
        /// A self-aware builder (read: does extra work)
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// One prototype per supported type, filled on the first Builder construction and
            /// shared by all builders. Only double, Int32 and String are registered.
            /// </summary>
            private static Dictionary<Type, IFucntionParam> _pramTypeMap;
            private FunctionParamDef _def;

            public static Builder Start()
            {
                return new Builder();
            }

            /// <summary>
            /// 'null' parameter list.
            /// </summary>
            /// <returns></returns>
            public static FunctionParamDef Empty()
            {
                // A definition with no slots, which passes validation for any argument list.
                return Start().Build();
            }

            private Builder()
            {
                _def = new FunctionParamDef();
                if (_pramTypeMap == null)
                {
                    _pramTypeMap = new Dictionary<Type, IFucntionParam>();
                    _pramTypeMap[typeof(double)] = new DoubleParam();
                    _pramTypeMap[typeof(Int32)] = new IntParam();
                    _pramTypeMap[typeof(String)] = new StringParam();
                }
            }

            /// <summary>
            /// Adds a definition
            /// </summary>
            /// <typeparam name="T">parameter type</typeparam>
            /// <returns>this</returns>
            public Builder AddDef<T>()
            {
                Type t = typeof(T);
                // Create gives each slot its own instance, so values never leak between slots. A
                // type that is not in the table throws KeyNotFoundException.
                var param = _pramTypeMap[t].Create();
                _def.AddDefinition(param);
                return this;
            }

            /// <summary>
            /// Builds a function definition
            /// </summary>
            /// <returns>definition</returns>
            public FunctionParamDef Build()
            {
                return _def;
            }
        }
    }
}
