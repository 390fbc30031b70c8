/*
 * Holds process-wide settings in one eagerly created instance shared through Instance, so a value
 * set by one caller, such as the example or a test, is seen by every other caller until it is
 * changed. String settings start empty rather than null. ValidateCommonValues checks the three
 * that must be present and throws InvalidOperationException for the first one missing.
 */
using System;

namespace Intuit.Applications.TI.Core
{
    public class Configuration
    {
        private static readonly Configuration _Instance = new Configuration();

        public static Configuration Instance
        {
            get
            {
                return _Instance;
            }
        }

        public string MetricDataPath { get; set; } = string.Empty;
        public string CustomerAccountNumber { get; set; } = string.Empty;
        public string CustomerZipcode { get; set; } = string.Empty;
        public string AuthId { get; set; } = string.Empty;
        public string IAMTicket { get; set; } = string.Empty;
        public string RealmId { get; set; } = string.Empty;
        public string AuthorizationHeader { get; set; } = string.Empty;
        public string ACSServiceURL { get; set; } = string.Empty;
        public string ACSRestServiceURL { get; set; } = string.Empty;
        public string ACSUploadURL { get; set; } = string.Empty;
        public string ACSDownloadURL { get; set; } = string.Empty;
        public string DESServiceURL { get; set; } = string.Empty;
        public bool LogMetrics { get; set; }
        public ProductType Product { get; set; }

        /// <summary>
        /// Checks run in a fixed order, so when both the account number and the zip code are empty,
        /// only the account-number message is reported.
        /// </summary>
        public void ValidateCommonValues()
        {
            if (string.IsNullOrEmpty(this.CustomerAccountNumber))
            {
                throw new InvalidOperationException("CustomerAccountNumber is not set.");
            }
            if (string.IsNullOrEmpty(this.CustomerZipcode))
            {
                throw new InvalidOperationException("CustomerZipcode is not set.");
            }
            if (string.IsNullOrEmpty(this.MetricDataPath))
            {
                throw new InvalidOperationException("MetricDataPath is not set.");
            }
        }
    }

    public enum ProductType
    {
        TurboIncome,
        TurboTax,
    }
}
