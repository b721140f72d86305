/*
 * Logging sink with info, warning and error levels; errors can carry an exception.
 */
using System;

namespace CoreLibrary.App
{
    public interface IMobileLogger
    {
        void PrintInfo(string msg);

        void PrintError(string msg);

        void PrintError(string msg, Exception e);

		void PrintWarning(string msg);
    }
}
