// Stand-in for the maker's service client license: who signs in to ACS, and for which product.
namespace Intuit.Applications.ServiceProxy
{
    public enum AuthenticatingProduct
    {
        TurboTax,
        TaxesOnline,
    }

    public interface ILicenseProxy
    {
        AuthenticatingProduct Product { get; set; }
        string CustomerId { get; set; }
        string ZipCode { get; set; }
        string IAMAuthId { get; set; }
        string IAMTicket { get; set; }
        string Realm { get; set; }
        string AuthorizationHeader { get; set; }
    }
}
