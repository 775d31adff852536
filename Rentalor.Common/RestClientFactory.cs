using RestSharp;

namespace Rentalor.Common
{
    /// <summary>
    /// Creates clients of the activation server at the base URL given.
    /// </summary>
    public class RestClientFactory : IRestClientFactory
    {
        public RestClientFactory(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; set; }

        public IRestClient Create()
        {
            return new RestClient(BaseUrl);
        }
    }
}
