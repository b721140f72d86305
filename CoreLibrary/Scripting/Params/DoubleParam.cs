/*
 * A double parameter slot. Check parses the argument text and keeps the number for GetValue, and
 * Create makes a fresh slot for each definition.
 */
using System;

namespace CoreLibrary.Scripting.Params
{
    /// <summary>
    /// Double script function parameter
    /// </summary>
    public class DoubleParam : IFucntionParam
    {
        private Double _value;
        
        /// <summary>
        /// Ctor
        /// </summary>
        public DoubleParam()
        {
            _value = 0;
        }

        /// <summary>
        /// Validates wheter the string value can be converted to a Double
        /// </summary>
        /// <param name="value">parameter string</param>
        /// <returns>ture if valid</returns>
        public bool Check(string value)
        {
            // TryParse uses the current culture and leaves 0 in _value on failure, so a rejected
            // value also resets the slot.
            return Double.TryParse(value, out _value);
        }

        /// <summary>
        /// Gets the parameter value
        /// </summary>
        /// <returns>returns the value as a Double object</returns>
        public object GetValue()
        {
            return _value;
        }

        public IFucntionParam Create()
        {
            return new DoubleParam();
        }

        public Type GetParamType()
        {
            return typeof(double);
        }
    }
}
