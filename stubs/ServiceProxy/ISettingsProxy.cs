// Stand-in for the maker's service client settings: the values the metrics engine writes before signing in.
using System;

namespace Intuit.Applications.ServiceProxy
{
    public interface ISettingsProxy
    {
        string ACSAppId { get; set; }
        string ACSAppPassword { get; set; }
        int ACSRenewThreshhold { get; set; }
        int ACSSessionDuration { get; set; }
        string ACSServiceUrl { get; set; }
        string ACSRestServiceUrl { get; set; }
        string ACSUploadServiceUrl { get; set; }
        string ACSDownloadServiceUrl { get; set; }
        int ConnectivityTimeout { get; set; }
        string DESServiceUrl { get; set; }
        string DESAdapterId { get; set; }
        int DownloadTimeout { get; set; }
        int UploadTimeout { get; set; }
        int[] Signature { get; set; }
        DateTime SignatureDate { get; set; }
    }
}
