/*
 * Immutable event that holds a download percentage and passes the DownloadPercentage event type to
 * the Event base constructor.
 */
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Responses
{
	sealed class DownloadPercentageEvent : Event, IDownloadPercentageEvent
	{
		public DownloadPercentageEvent(double percentage)
			: base(EventTypes.DownloadPercentage)
		{
			this.Percentage = percentage;
		}

		/// <summary>
		/// The value is stored as given, with no range check.
		/// </summary>
		public double Percentage { get; }
	}
}
