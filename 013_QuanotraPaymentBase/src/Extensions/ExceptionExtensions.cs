/*
 * Flattens an exception chain into one text, with each message on its own line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Base.Extensions
{
    public static class ExceptionExtensions
    {
        private static IEnumerable<Exception> GetAllExceptions(Exception ex)
        {
            // The outer exception goes first, and only the InnerException links are followed, so
            // messages run from outermost to innermost.
            List<Exception> exceptions = new List<Exception>() { ex };


            Exception innerException = ex;

            while (innerException.InnerException != null)
            {
                innerException = innerException.InnerException;

                exceptions.Add(innerException);
            }

            return exceptions;
        }

        public static string GetFullMessage(this Exception ex)
        {
            // Aggregate has no seed, but the list is never empty because it starts with ex; an
            // outer "A" wrapping "B" gives "A", newline, "B".
            return GetAllExceptions(ex).Select(e => e.Message).Aggregate((m1, m2) => m1 + Environment.NewLine + m2);
        }
    }
}
