/*
 * Picks the identifications of issuers to dispose: every issuer idle for at least ten minutes,
 * plus the least recently used one when more than fifty exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Api.Implementation.Issuers.Extensions
{
  internal static class LifetimeExtensions
  {
    static readonly int MaxIssuers = 50;
    static readonly TimeSpan MaxLifetime = new TimeSpan(0, 10, 0); // 10 minutes

    public static IEnumerable<string> GetToBeDisposed(this IEnumerable<Issuer> issuers)
    {
      // Distinct drops the oldest issuer if it is also idle, and ToList evaluates the lazy queries
      // now, before the caller starts removing issuers.
      return GetUnusedIssuers(issuers).Concat(GetOldestIssuer(issuers)).Distinct().ToList();
    }

    private static IEnumerable<string> GetOldestIssuer(IEnumerable<Issuer> issuers)
    {
      // At most one issuer is returned per call; with 53 issuers one is chosen now and the rest on
      // later calls.
      if (issuers.Count() > MaxIssuers)
      {
        // remove above limits
        yield return
           issuers.OrderBy(issuer => issuer.LastCommandTime)
              .ElementAt(0).Identification;

      }
    }

    private static IEnumerable<string> GetUnusedIssuers(IEnumerable<Issuer> issuers)
    {
      return issuers
        .Where(issuer => DateTime.Now.Subtract(issuer.LastCommandTime).CompareTo(MaxLifetime) >= 0)
        .Select(issuer => issuer.Identification);
    }
  }
}
