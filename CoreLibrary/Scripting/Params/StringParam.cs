/*
 * A string parameter slot. It accepts every argument, so it never causes a type mismatch, and
 * GetValue returns the text as given.
 */
using System;

namespace CoreLibrary.Scripting.Params
{
    /// <summary>
    /// String script function parameter
    /// </summary>
    public class StringParam : IFucntionParam
    {
        private String _value;
        
        /// <summary>
        /// Ctor
        /// </summary>
        public StringParam()
        {
            _value = string.Empty;
        }

        /// <summary>
        /// Validates wheter the string is valid for converting
        /// </summary>
        /// <param name="value">parameter string</param>
        /// <returns>ture if valid</returns>
        public bool Check(string value)
        {
            // Null is stored as is, so GetValue can return null even though the constructor starts
            // from an empty string.
            _value = value;
            return true;
        }

        /// <summary>
        /// Gets the parameter value
        /// </summary>
        /// <returns>returns the value as a string object</returns>
        public object GetValue()
        {
            return _value;
        }

        public IFucntionParam Create()
        {
            return new StringParam();
        }

        public Type GetParamType()
        {
            return typeof(String);
        }
    }
}
