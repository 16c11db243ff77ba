/*
 * Log sink contract with one method for error messages and one for exceptions.
 */
using System;

namespace Core.Utility
{
    public interface ILogSend
    {
        void SendError(string massge);
        void SendException(Exception e);
    }
}
