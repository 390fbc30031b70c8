/*
 * An Exception subtype that adds nothing beyond the message passed on.
 */
using System;

namespace Intuit.Applications.TI.Core.Exceptions
{
    public class NotConnectedToInternetException : Exception
    {
        public NotConnectedToInternetException(string message) : base(message)
        {
        }
    }
}
