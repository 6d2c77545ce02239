/*
 * Sends bearer-authenticated GET requests through one lazily created shared instance. The token
 * and base URL are static and shared by every caller. Instance stores the token before the
 * instance is first built, so the first HttpClient carries it. UpdateToken and UpdateBaseUrl
 * rebuild the HttpClient from the current values.
 */
using System;
using BRAROZO.Payroll.Migration.CommonAPI;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BRAROZO.Payroll.Migration.Products.FlexiPay
{
    public sealed class Client : IDisposable
    {
        private static string _baseUrl = string.Empty;
        private static string _token = string.Empty;

        private static readonly Lazy<Client> lazy =
            new Lazy<Client>(() => new Client());

        private HttpClient _httpClient;

        private Client()
        {
            _httpClient = GetHttpClient();
        }

        public static Client Instance(string token)
        {
            // After the first call, this changes _token but not the header of the existing
            // HttpClient until it is rebuilt.
            _token = token;
            return lazy.Value;
        }

        public void Dispose()
        {
        }

        public void UpdateToken(string token)
        {
            _token = token;
            // The Authorization header is fixed when an HttpClient is created, so a new one is
            // needed for the new token.
            _httpClient = GetHttpClient();
        }

        public void UpdateBaseUrl(string baseUrl)
        {
            _baseUrl = baseUrl;
            _httpClient = GetHttpClient();
        }

        private HttpClient GetHttpClient()
        {
            // This setting applies to the whole process, not just this HttpClient.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            return httpClient;
        }

        public Response GetResponse(string url)
        {
            // Blocks the calling thread until the response arrives.
            return new Response(_httpClient.SendAsync(CreateGetRequest(url)).Result);
        }

        private HttpRequestMessage CreateGetRequest(string url)
        {
            // Plain concatenation, so the base must end with its separator: "api/" plus
            // "directories" gives "api/directories".
            return new HttpRequestMessage(HttpMethod.Get, _baseUrl + url);
        }
    }
}
