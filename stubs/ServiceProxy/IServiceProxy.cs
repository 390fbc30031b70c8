// Stand-in for the maker's service client interface: signs in to ACS and submits metrics to DES.
namespace Intuit.Applications.ServiceProxy
{
    public interface IServiceProxy
    {
        void Authenticate(ILicenseProxy license);

        void SubmitMetrics(string metricsPayload);
    }
}
