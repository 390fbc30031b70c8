// Stand-in for the maker's service client factory and its servers, which can't be had.
// Sign-in (ACS) is a plain stand-in: Authenticate keeps the license and succeeds.
// The metrics service (DES) is a small local replacement: SubmitMetrics stores each payload
// as a new file in the folder that Settings.DESServiceUrl names.
using System;
using System.IO;

namespace Intuit.Applications.ServiceProxy
{
    public static class ServiceProxyFactory
    {
        private static readonly ISettingsProxy _Settings = new SettingsProxy();

        public static ISettingsProxy Settings
        {
            get
            {
                return _Settings;
            }
        }

        public static IServiceProxy CreateServiceProxy()
        {
            return new ServiceProxy();
        }

        public static ILicenseProxy CreateLicense()
        {
            return new LicenseProxy();
        }

        private class SettingsProxy : ISettingsProxy
        {
            public string ACSAppId { get; set; }
            public string ACSAppPassword { get; set; }
            public int ACSRenewThreshhold { get; set; }
            public int ACSSessionDuration { get; set; }
            public string ACSServiceUrl { get; set; }
            public string ACSRestServiceUrl { get; set; }
            public string ACSUploadServiceUrl { get; set; }
            public string ACSDownloadServiceUrl { get; set; }
            public int ConnectivityTimeout { get; set; }
            public string DESServiceUrl { get; set; }
            public string DESAdapterId { get; set; }
            public int DownloadTimeout { get; set; }
            public int UploadTimeout { get; set; }
            public int[] Signature { get; set; }
            public DateTime SignatureDate { get; set; }
        }

        private class LicenseProxy : ILicenseProxy
        {
            public AuthenticatingProduct Product { get; set; }
            public string CustomerId { get; set; }
            public string ZipCode { get; set; }
            public string IAMAuthId { get; set; }
            public string IAMTicket { get; set; }
            public string Realm { get; set; }
            public string AuthorizationHeader { get; set; }
        }

        private class ServiceProxy : IServiceProxy
        {
            private ILicenseProxy _License = null;

            public void Authenticate(ILicenseProxy license)
            {
                this._License = license;
            }

            public void SubmitMetrics(string metricsPayload)
            {
                if (this._License == null)
                {
                    throw new InvalidOperationException("Not signed in to ACS.");
                }

                string folder = ServiceProxyFactory.Settings.DESServiceUrl;
                if (string.IsNullOrEmpty(folder))
                {
                    throw new InvalidOperationException("DESServiceUrl is not set.");
                }

                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString() + ".xml"), metricsPayload);
            }
        }
    }
}
