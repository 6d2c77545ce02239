/*
 * Wraps one shared HttpClient that sends JSON requests to the remote API, using Basic
 * authentication built from a fixed user name and the API key. Instance stores the key and base
 * URL in static fields and returns the lazily created singleton. The HttpClient reads those fields
 * only when it is built, in the constructor or in UpdateAPIKey, so they must be set before either
 * runs. Each verb method builds a request from an IRestable's own endpoint or from an explicit
 * one, blocks until the send completes and wraps the reply in Response.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.Products.Teltatro.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace BRAROZO.Payroll.Migration.Products.Teltatro
{
  public sealed class Client : IDisposable
  {
    /// <summary>
    /// Static so that Instance can set it before the singleton's constructor reads it through
    /// GetHttpClient.
    /// </summary>
    private static string _apikey = string.Empty;
    private static string _baseUrl;

    /// <summary>
    /// Construction waits for the first Instance call, by which time _apikey and _baseUrl already
    /// hold values.
    /// </summary>
    static readonly Lazy<Client> lazy =
                   new Lazy<Client>(() => new Client());

    private HttpClient _httpClient;

    private Client()
    {
      _httpClient = GetHttpClient();
    }

    /// <summary>
    /// Gets the current and only instance of the HttpClient wrapper.
    /// </summary>
    /// <returns>Instance of a Client object.</returns>
    public static Client Instance(string apiKey, bool sourceCanUpgradetoLive)
    {
      // Later calls change these fields but not the existing HttpClient; only UpdateAPIKey
      // rebuilds it with the new key and URL.
      _apikey = apiKey;
      _baseUrl = Utils.ApiUrl(sourceCanUpgradetoLive);
      return lazy.Value;
    }

    public void Dispose()
    {

    }

    public void UpdateAPIKey(string apiKey)
    {
      _apikey = apiKey;
      // A new HttpClient is needed because the auth header and base address are fixed on the
      // client when it is created.
      _httpClient = GetHttpClient();
    }

    private HttpClient GetHttpClient()
    {
      const string userName = "MigrationTool";

      // This setting applies to the whole process, not just this client.
      System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

      HttpClient httpClient = new HttpClient();
      // With key "abc", the header is "Basic " followed by the Base64 of "MigrationTool:abc".
      httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userName + ":" + _apikey)));
      httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

      // Relative endpoints from IRestable items or from callers resolve against this address.
      httpClient.BaseAddress = new Uri(_baseUrl);

      return httpClient;
    }

    public Response PostResponse<T>(T itemToPost) where T : IRestable
    {
      // .Result blocks the calling thread until the response arrives, and a failed send surfaces
      // as an AggregateException.
      return new Response(_httpClient.SendAsync(CreatePostRequest<T>(itemToPost)).Result);
    }

    /// <summary>
    /// These overloads need no IRestable constraint because the endpoint is given directly, and the
    /// item is only serialised as the body.
    /// </summary>
    public Response PostResponse<T>(T itemToPut, string apiEndPoint)
    {
      return new Response(_httpClient.SendAsync(CreatePostRequest<T>(itemToPut, apiEndPoint)).Result);
    }

    public Response PutResponse<T>(T itemToPut) where T : IRestable
    {
      return new Response(_httpClient.SendAsync(CreatePutRequest<T>(itemToPut)).Result);
    }

    public Response PutResponse<T>(T itemToPut, string apiEndPoint)
    {
      return new Response(_httpClient.SendAsync(CreatePutRequest<T>(itemToPut, apiEndPoint)).Result);
    }

    public Response DeleteResponse<T>(T itemToDelete) where T : IRestable
    {
      return new Response(_httpClient.SendAsync(CreateDeleteRequest<T>(itemToDelete)).Result);
    }

    public Response GetResponse<T>(T itemToGett) where T : IRestable
    {
      return new Response(_httpClient.SendAsync(CreateGetRequest<T>(itemToGett)).Result);
    }

    public Response GetAllResponse<T>(T itemToGet) where T : IRestable
    {
      return new Response(_httpClient.SendAsync(CreateGetAllRequest<T>(itemToGet)).Result);
    }

    private HttpRequestMessage CreatePostRequest<T>(T itemToPost) where T : IRestable
    {
      return new HttpRequestMessage(HttpMethod.Post, itemToPost.PostAPIEndPoint)
      {
        Content = new StringContent(ToJson(itemToPost), Encoding.UTF8, "application/json")
      };
    }

    private HttpRequestMessage CreatePostRequest<T>(T itemToPut, string apiEndPoint)
    {
      return new HttpRequestMessage(HttpMethod.Post, apiEndPoint)
      {
        Content = new StringContent(ToJson(itemToPut), Encoding.UTF8, "application/json")
      };
    }

    private HttpRequestMessage CreatePutRequest<T>(T itemToPut) where T : IRestable
    {
      return new HttpRequestMessage(HttpMethod.Put, itemToPut.PutAPIEndPoint)
      {
        Content = new StringContent(ToJson(itemToPut), Encoding.UTF8, "application/json")
      };
    }

    private HttpRequestMessage CreatePutRequest<T>(T itemToPut, string apiEndPoint)
    {
      return new HttpRequestMessage(HttpMethod.Put, apiEndPoint)
      {
        Content = new StringContent(ToJson(itemToPut), Encoding.UTF8, "application/json")
      };
    }

    private HttpRequestMessage CreateGetRequest<T>(T itemToGet) where T : IRestable
    {
      return new HttpRequestMessage(HttpMethod.Get, itemToGet.GetAPIEndPoint);
    }

    private HttpRequestMessage CreateGetAllRequest<T>(T itemToGet) where T : IRestable
    {
      return new HttpRequestMessage(HttpMethod.Get, itemToGet.GetAllAPIEndPoint);
    }

    private HttpRequestMessage CreateDeleteRequest<T>(T itemToDelete) where T : IRestable
    {
      return new HttpRequestMessage(HttpMethod.Delete, itemToDelete.DeleteAPIEndPoint);
    }

    /// <summary>
    /// Uses Json.NET's default settings and serialises the item's runtime type.
    /// </summary>
    private string ToJson(dynamic itemToSerialise)
    {
      return JsonConvert.SerializeObject(itemToSerialise);
    }
  }
}
