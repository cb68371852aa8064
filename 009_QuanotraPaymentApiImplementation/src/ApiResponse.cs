/*
 * Immutable envelope that pairs a response with the URL of the application it is addressed to and
 * a flag saying whether it is blocking.
 */
using System;
using Quanotra.Payment.Api.Responses.Types;

namespace Quanotra.Payment.Api.Implementation
{
    internal class ApiResponse : IApiResponse
    {
        public ApiResponse(String url, Boolean blocking, IResponse response)
        {
            this.Url      = url;
            this.Blocking = blocking;
            this.Response = response;
        }

        public String Url { get; }

        public Boolean Blocking { get; }

        public IResponse Response { get; }
    }
}
