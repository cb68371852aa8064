/*
 * Reads the error number and message from a reply's HEADER element and turns every status except
 * Ok into a typed exception. The status text is parsed into the nested ResponseStatuses enum.
 * Blocked states, processing errors, expired sessions and wrong passcodes each map to their own
 * exception, and a reply without an error number is rejected as well. The shared instance is
 * reached through Instance.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using System;
    using Quanotra.Payment.Transmission.Exceptions;
    using System.Globalization;

    public class ResponseStatusChecker
    {
        public void CheckResponseStatus(string response)
        {
            var errorCode = DataExtractor.Instance.ExtractTextElement(response, "HEADER", "ERROR_NUMB");
            var message = DataExtractor.Instance.ExtractTextElement(response, "HEADER", "ERROR_MSG");

            // A missing ERROR_NUMB skips this block and reaches the final throw, so only a reply
            // that reports Ok returns normally.
            if (errorCode != null)
            {
                ResponseStatusChecker.ResponseStatuses status;
                string statusMessage;

                try
                {
                    // Enum.Parse accepts a member name or a number, and matches names
                    // case-sensitively. "SessionExpired" and "5" both give SessionExpired, while
                    // "12" parses to an undefined value that lands in the default branch. "ok" or
                    // "abc" throws, and the error is rewrapped below.
                    status = (ResponseStatusChecker.ResponseStatuses) Enum.Parse(typeof(ResponseStatusChecker.ResponseStatuses), errorCode);
                    // The message is used only by the two error statuses; a missing message
                    // becomes an empty string.
                    statusMessage = message != null ? message : "";
                }
                catch (Exception exception)
                {
                    throw new TransmissionException(String.Format(CultureInfo.InvariantCulture, "Problem parsing the status code {0}", errorCode), TransmissionException.Errors.InvalidStatusCode, exception);
                }

                switch (status)
                {
                    case ResponseStatusChecker.ResponseStatuses.Ok:
                        return;

                    case ResponseStatusChecker.ResponseStatuses.Blocked:
                    case ResponseStatusChecker.ResponseStatuses.TemporaryBlocked:
                        throw new TransmissionException("The service is currently blocked", TransmissionException.Errors.ServiceBlocked);

                    case ResponseStatusChecker.ResponseStatuses.CommunicationError:
                    case ResponseStatusChecker.ResponseStatuses.ProcessingError:
                        throw new TransmissionException(String.Format(CultureInfo.InvariantCulture, "An error occurred during the request processing: {0}", statusMessage), TransmissionException.Errors.ProcessingError);

                    case ResponseStatusChecker.ResponseStatuses.SessionExpired:
                        throw new SessionExpiredException("The session has expired");

                    case ResponseStatusChecker.ResponseStatuses.IncorrectPasscode:
                        throw new LoginException("The passcode is incorrect");

                    default:
                        throw new TransmissionException(String.Format(CultureInfo.InvariantCulture, "The status code {0} is not supported", status), TransmissionException.Errors.UnsupportedStatusCode);
                }
            }

            throw new TransmissionException("Could not find any status code", TransmissionException.Errors.StatusCodeNotFound);
        }

        public static ResponseStatusChecker Instance
        {
            get
            {
                if (ResponseStatusChecker.instance == null)
                {
                    ResponseStatusChecker.instance = new ResponseStatusChecker();
                }

                return ResponseStatusChecker.instance;
            }
        }

        private ResponseStatusChecker()
        {
        }

        private static ResponseStatusChecker instance;

        /// <summary>
        /// Numeric codes map by declared position, with Ok as 0 and IncorrectPasscode as 6, so
        /// reordering the members changes how numbers parse.
        /// </summary>
        internal enum ResponseStatuses
        {
            Ok,
            Blocked,
            TemporaryBlocked,
            CommunicationError,
            ProcessingError,
            SessionExpired,
            IncorrectPasscode
        }
    }
}
