using RestSharp;

namespace Rentalor.Common
{
    /// <summary>
    /// Creates the client of the activation server.
    /// </summary>
    public interface IRestClientFactory
    {
        IRestClient Create();
    }
}
