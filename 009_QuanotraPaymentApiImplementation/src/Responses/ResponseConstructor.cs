/*
 * Static helpers that wrap events, errors, warnings and completion notices into blocking
 * responses. Each response is addressed to the URL in the user configuration and tagged with the
 * identification of the command it answers.
 */
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Implementation.Responses.Types;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Codes;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Exceptions;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base;
using System;
using Quanotra.Payment.Api.Implementation.Resources;

namespace Quanotra.Payment.Api.Implementation.Responses
{
    internal sealed class ResponseConstructor
    {
        public static IApiResponse GenerateEvent(IUserConfig config, Guid commandId, IEvent evt)
        {
            return new ApiResponse(config.Url, true, new EventResponse(commandId, evt));
        }

        public static IApiResponse GenerateError(ICommand command, Exception ex)
        {
            string errorMessage = ex.GetFullMessage();

            // Only a PaymentException supplies a specific error code. Any other exception, for
            // example an InvalidOperationException, is reported with the code "Unknown".
            string errorCode    = ex is PaymentException ? ((PaymentException)ex).PaymentErrorCode : "Unknown";

            // Unlike the other helpers, this one reads both the URL and the command id from the
            // command itself.
            return new ApiResponse(command.UserConfig.Url, true, new ErrorResponse(command.Identification, errorCode, errorMessage));
        }

        public static IApiResponse GenerateWarning(IUserConfig config, Guid commandId, WarningCodes code, string message)
        {
            return new ApiResponse(config.Url, true, new WarningResponse(commandId, code, message));
        }

        public static IApiResponse GenerateCompleted(IUserConfig config, Guid commandId)
        {
            return new ApiResponse(config.Url, true, new CompletedResponse(commandId));
        }
    }
}
