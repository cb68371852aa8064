/*
 * Carries a response together with the user configuration it belongs to and an optional exception,
 * from the queues to the processor that dispatches it.
 */
namespace Quanotra.Payment.Api.Implementation.Responses
{
    using System;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Api.Responses.Types;

    internal class Message
    {
        public Message(IUserConfig config, IResponse content, Exception exception = null)
        {
            Config    = config;
            Content   = content;
            Exception = exception;
        }


        public IUserConfig Config { get; }


        public IResponse Content { get; }


        /// <summary>
        /// Defaults to null; the processor passes it on only for Error responses.
        /// </summary>
        public Exception Exception { get; }
    }
}
