/*
 * Sends gets and multipart form posts through one HttpClient, except that an absolute file: URL is
 * handled on the local disk. There a get reads the file and a post writes it, and each is answered
 * with a response built here. Both paths return tasks, so callers can treat them alike. Dispose
 * frees the HttpClient and, with it, the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.Utilities.RestClient
{
    /// <summary>
    /// Gets and posts over HTTP. A file: address is a folder of this computer that holds stored
    /// documents as an online store would: a posted form's file is written there under the form's
    /// "key", and a get reads the file back.
    /// </summary>
    public class HttpRestClient : IHttpRestClient
    {
        private readonly HttpClient _client;

        public HttpRestClient(string address) : this(address, null, null, TimeSpan.FromMinutes(5))
        {
        }

        public HttpRestClient(string address, IDictionary<string, string> headers, HttpMessageHandler handler, TimeSpan timeout)
        {
            _client = new HttpClient(handler ?? new HttpClientHandler()) { Timeout = timeout };
            // A file: address or one that cannot be parsed sets no base address, so such a client
            // can only send absolute URLs over HTTP.
            if (Uri.TryCreate(address, UriKind.Absolute, out var baseAddress) && !baseAddress.IsFile)
            {
                _client.BaseAddress = baseAddress;
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                // TryAddWithoutValidation skips the header format checks, and a header that cannot
                // be added is silently left out.
                _client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        public Task<HttpResponseMessage> Get(string url)
        {
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            if (!uri.IsAbsoluteUri || !uri.IsFile)
            {
                return _client.GetAsync(uri);
            }
            // The read runs on the thread pool; a missing file gives 404 with no content, as a
            // server would.
            return Task.Run(() => File.Exists(uri.LocalPath)
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(File.ReadAllBytes(uri.LocalPath)) }
                : new HttpResponseMessage(HttpStatusCode.NotFound));
        }

        public Task<HttpResponseMessage> PostFormData(string url, byte[] fileContent, string fileName, string fileFieldName, IDictionary<string, string> formParameters)
        {
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            if (uri.IsAbsoluteUri && uri.IsFile)
            {
                return Task.Run(() =>
                {
                    // The URL names the folder and formParameters["key"] names the file. fileName,
                    // fileFieldName and the other parameters are not used on this path.
                    File.WriteAllBytes(Path.Combine(uri.LocalPath, formParameters["key"]), fileContent);
                    return new HttpResponseMessage(HttpStatusCode.Created);
                });
            }
            var form = new MultipartFormDataContent();
            foreach (var parameter in formParameters)
            {
                form.Add(new StringContent(parameter.Value), parameter.Key);
            }
            // The file part follows the text fields, under fileFieldName, with fileName as its
            // file name.
            form.Add(new ByteArrayContent(fileContent), fileFieldName, fileName);
            return _client.PostAsync(uri, form);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
