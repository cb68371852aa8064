/*
 * Event response type carrying one validation report from business payment validation.
 */
using Quanotra.Payment.Business.Payment.Validation;

namespace Quanotra.Payment.Api.Responses
{
	public interface IValidationReportEvent : IEvent
	{
		IValidationReport ValidationReport { get; }
	}
}
