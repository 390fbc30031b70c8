/*
 * Plain Exception subtype carrying a message, so catch clauses can tell it apart.
 */
using System;

namespace Intuit.Applications.TI.Core.Exceptions
{
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }
    }
}
