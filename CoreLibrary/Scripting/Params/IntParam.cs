/*
 * An Int32 parameter slot, parsed by Check and read through GetValue. Create makes a new slot for
 * each definition.
 */
using System;

namespace CoreLibrary.Scripting.Params
{
    /// <summary>
    /// Int script function parameter
    /// </summary>
    public class IntParam : IFucntionParam
    {
        private Int32 _value;
        
        /// <summary>
        /// Ctor
        /// </summary>
        public IntParam()
        {
            _value = 0;
        }

        /// <summary>
        /// Validates wheter the string value can be converted to a Int32
        /// </summary>
        /// <param name="value">parameter string</param>
        /// <returns>ture if valid</returns>
        public bool Check(string value)
        {
            // Rejects text such as "1.5" and values outside the Int32 range; on failure _value
            // becomes 0.
            return Int32.TryParse(value, out _value);
        }

        /// <summary>
        /// Gets the parameter value
        /// </summary>
        /// <returns>returns the value as a Int32 object</returns>
        public object GetValue()
        {
            return _value;
        }

        public IFucntionParam Create()
        {
            return new IntParam();
        }

        public Type GetParamType()
        {
            // Type-mismatch messages report this type as "Int32".
            return typeof(Int32);
        }
    }
}
