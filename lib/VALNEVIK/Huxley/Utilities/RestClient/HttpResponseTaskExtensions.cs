using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.Utilities.RestClient
{
    public static class HttpResponseTaskExtensions
    {
        /// <summary>Waits for the response, failing when it does not come in time or is not a success.</summary>
        public static void WaitForResponseAndEnsureSuccess(this Task<HttpResponseMessage> response, TimeSpan timeout)
        {
            if (!response.Wait(timeout))
            {
                throw new TimeoutException("No response came in time.");
            }
            response.Result.EnsureSuccessStatusCode();
        }
    }
}
