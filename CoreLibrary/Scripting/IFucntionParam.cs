using System;
namespace CoreLibrary.Scripting
{
    public interface IFucntionParam
    {
        /// <summary>
        /// Creates a new IFunctionParam object.
        /// </summary>
        /// <returns>An IFunctionParam object, if the value of the object type of T can be successfully transfered</returns>
        IFucntionParam Create();

        /// <summary>
        /// Checks the type of value
        /// </summary>
        /// <param name="value">Value of the property</param>
        /// <returns>Value is valid or not</returns>
        bool Check(string value);

        /// <summary>
        /// Get the value of the property for usage after the property check has failed.
        /// </summary>
        /// <returns>A boxed value of the property.</returns>
        object GetValue();

        /// <summary>
        /// Gets the type of T.
        /// </summary>
        /// <returns>The type of T.</returns>
        Type GetParamType();

    }
}
