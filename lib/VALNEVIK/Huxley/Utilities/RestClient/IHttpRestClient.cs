/*
 * The get and multipart post calls of a REST client; disposing the client frees its connection.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.Utilities.RestClient
{
    public interface IHttpRestClient : IDisposable
    {
        Task<HttpResponseMessage> Get(string url);
        Task<HttpResponseMessage> PostFormData(string url, byte[] fileContent, string fileName, string fileFieldName, IDictionary<string, string> formParameters);
    }
}
