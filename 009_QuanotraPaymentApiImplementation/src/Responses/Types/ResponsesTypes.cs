/*
 * Response classes that each pair the identification of the command they answer with a fixed
 * ResponseTypes value, set by their constructor. Each adds a payload: an event, an error code and
 * message, a warning code and message, a flux event, or nothing for completion.
 */
using System;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Api.Responses.Types;

namespace Quanotra.Payment.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Base class that holds the command id and the type. It implements no interface itself; each
    /// subclass adds its matching response interface.
    /// </summary>
    internal class Response
    {
        public Response(Guid commandId, ResponseTypes type)
        {
            this.CommandId = commandId;
            this.Type      = type;
        }

        public Guid CommandId { get; }

        public ResponseTypes Type { get; }
    }

    internal class EventResponse : Response, IEventResponse
    {
        public EventResponse(Guid commandId, IEvent evt) : base(commandId, ResponseTypes.Event)
        {
            this.Event = evt;
        }

        public IEvent Event { get; }
    }

    internal class ErrorResponse : Response, IErrorResponse
    {
        /// <summary>
        /// The code is a free string, not an enum. ResponseConstructor fills it with a
        /// PaymentException code or with "Unknown".
        /// </summary>
        public ErrorResponse(Guid commandId, String code, String message) : base(commandId, ResponseTypes.Error)
        {
            this.Code = code;
            this.Message = message;
        }

        public String Code { get; }

        public string Message { get; }
    }

    internal class WarningResponse : Response, IWarningResponse
    {
        /// <summary>
        /// Unlike error codes, warning codes come from the WarningCodes enum.
        /// </summary>
        public WarningResponse(Guid commandId, WarningCodes code, String message) : base(commandId, ResponseTypes.Warning)
        {
            this.Code    = code;
            this.Message = message;
        }

        public WarningCodes Code { get; }

        public string Message { get; }
    }

    internal class FluxResponse : Response, IFluxResponse
    {
        /// <summary>
        /// For unsubscription notices the command id is Guid.Empty.
        /// </summary>
        public FluxResponse(Guid commandId, IFluxEvent fluxEvent) : base(commandId, ResponseTypes.Flux)
        {
            this.FluxEvent = fluxEvent;
        }

        public IFluxEvent FluxEvent { get; }
    }

    internal class CompletedResponse : Response, ICompletedResponse
    {
        /// <summary>
        /// Completion carries nothing beyond the command id and the Completed type.
        /// </summary>
        public CompletedResponse(Guid commandId) : base(commandId, ResponseTypes.Completed)
        {
        }
    }
}
