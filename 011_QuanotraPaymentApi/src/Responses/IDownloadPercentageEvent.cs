/*
 * Event contract exposing download progress as a single read-only double percentage.
 */
using System;


namespace Quanotra.Payment.Api.Responses
{
    public interface IDownloadPercentageEvent : IEvent
    {
        System.Double Percentage
        {
            get;
        }
    }
}
