/*
 * Base exception carrying only a message; PanelMobileSynchronizationException derives from it.
 */
using System;

namespace CoreLibrary.App
{
    public class PanelMobileException : Exception
    {
        public PanelMobileException(string message) : base(message)
        {
        }
    }
}
