namespace Intuit.Applications.TI.Core
{
    /// <summary>
    /// The tests build the lock path from MetricsLockFileName, so renaming it affects them too.
    /// </summary>
    public static class Constants
    {
        // Not *.xml: every *.xml file in the metric folder is read as a cached metric.
        public const string MetricsLockFileName = "Metrics.lck";

        // The real ACS application credentials can't be had: these are placeholders.
        public const string ACSAppId = "ACSAppId";
        public const string ACSAppPassword = "ACSAppPassword";
    }
}
