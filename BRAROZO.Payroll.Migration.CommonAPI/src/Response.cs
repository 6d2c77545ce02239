/*
 * Wraps an HTTP response as status flags and a body string read when the object is built. Extract
 * deserializes that body into a requested type and yields null if conversion fails.
 */
using System;
using System.Net;
using System.Net.Http;
using static BRAROZO.Payroll.Migration.CommonAPI.Extensions.PopulationExtensions;

#nullable enable
namespace BRAROZO.Payroll.Migration.CommonAPI
{
    public class Response
    {
        public Response(HttpResponseMessage response)
        {
            StatusCode = response.StatusCode;
            RequestMessage = response.RequestMessage;
            // Blocks until the whole body is read, so Content is ready before the constructor
            // returns.
            Content = response.Content.ReadAsStringAsync().Result;
        }

        public HttpStatusCode StatusCode { get; }

        public HttpRequestMessage RequestMessage { get; }

        /// <summary>
        /// For example, status 404 gives "404 - NotFound".
        /// </summary>
        public string StatusMessage => $"{(int)StatusCode} - {StatusCode.ToString()}";

        public bool IsValid => StatusCode == HttpStatusCode.OK || StatusCode == HttpStatusCode.Created;

        public bool IsDataError => StatusCode == HttpStatusCode.BadRequest;

        /// <summary>
        /// True for any status other than 200, 201 or 400, such as 401 or 500.
        /// </summary>
        public bool IsError => !(IsValid || IsDataError);

        public string? Content { get; }

        public T? Extract<T>() where T : class
        {
            try
            {
                // Yields null when Content is null, and the catch turns any conversion exception
                // into null.
                return Content?.JConvert<T>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
