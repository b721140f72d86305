/*
 * Tells whether a given exception counts as an offline condition.
 */
using System;

namespace CoreLibrary
{
    public interface ILogChecker
    {
        bool IsOfflineException(Exception ex);
    }
}
