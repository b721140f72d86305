/*
 * Raised when no service is registered for a type. The message gives the type's full name.
 */
using System;

namespace CoreLibrary.App
{
    public class PanelMobileMissingServiceException : PanelMobileException
    {
        public PanelMobileMissingServiceException(Type type) : base($"Cannot find registered service: {type.FullName}")
        {
        }
    }
}
