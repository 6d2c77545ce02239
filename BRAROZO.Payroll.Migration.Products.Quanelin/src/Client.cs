using System;
using System.Net.Http;
using System.Text;
using BRAROZO.Payroll.Migration.CommonAPI;

namespace BRAROZO.Payroll.Migration.Products.Quanelin
{
    /// <summary>
    /// One process-wide instance of the Quanelin API's client; requests join the base address with
    /// the endpoint they name.
    /// </summary>
    public sealed class Client : IDisposable
    {
        public static string PayrollEndpoint => "payroll";
        public static string EmployeeEndpoint => "employee";

        private static readonly Lazy<Client> lazy = new Lazy<Client>(() => new Client());

        private readonly HttpClient _httpClient = new HttpClient();
        private string _baseUrl = string.Empty;

        public static Client Instance() => lazy.Value;

        public void Dispose()
        {
        }

        /// <summary>
        /// Endpoints are appended to this base address, so it needs its own trailing separator.
        /// </summary>
        public void UpdateBaseUrl(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        public Response GetResponse(string endpoint)
        {
            return new Response(_httpClient.GetAsync(_baseUrl + endpoint).Result);
        }

        public Response PostResponse(string endpoint, string json)
        {
            return new Response(_httpClient.PostAsync(_baseUrl + endpoint, new StringContent(json, Encoding.UTF8, "application/json")).Result);
        }
    }
}
