using System;
using System.Net;

namespace AR.Common.oAuth
{
    /// <summary>A sign-in with the identity provider failed for the reason in ErrorCode.</summary>
    public class OAuthException : Exception
    {
        public OAuthException(OAuthErrorCode errorCode, string message, HttpStatusCode? httpStatusCode = null) : base(message)
        {
            ErrorCode = errorCode;
            HttpStatusCode = httpStatusCode;
        }

        public OAuthErrorCode ErrorCode { get; }

        /// <summary>The HTTP status of a failed web request, when there was one.</summary>
        public HttpStatusCode? HttpStatusCode { get; }
    }
}
