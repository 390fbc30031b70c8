/*
 * Throws ArgumentNullException, with the given parameter name and message, when the value is null;
 * otherwise returns.
 */
using System;

namespace Intuit.Applications.TI.Core.Util
{
    public static class AssertHelper
    {
        public static void NotNull(object value, string name, string message)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name, message);
            }
        }
    }
}
