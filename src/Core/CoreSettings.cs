/*
 * Reports whether an authorization header is configured; null or empty counts as absent.
 */
namespace Intuit.Applications.TI.Core
{
    public static class CoreSettings
    {
        public static bool UseAuthHeaderForSessions()
        {
            return !string.IsNullOrEmpty(Configuration.Instance.AuthorizationHeader);
        }
    }
}
