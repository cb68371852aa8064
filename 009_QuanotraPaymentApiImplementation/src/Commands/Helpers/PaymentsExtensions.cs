using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Payment;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Engine;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Api.Implementation.Commands.Helpers
{
	/// <summary>
    /// Extensions for manipulating payments.
    /// </summary>
	internal static class PaymentsExtensions
	{
		/// <summary>
		/// Adds fields to the payment given the enum of type.
		/// </summary>
		/// <param name="payment">The payment.</param>
		/// <returns>The payment with added fields</returns>
		public static IAtomicPayment AddTypeInformation(this IAtomicPayment payment)
		{
			// The Type string is converted to PaymentTypes here. Callers continue with the
			// returned payment.
			return InterfaceProvider
				.Provide<IPaymentTypeFactory>()
				.AddTypeInformation(payment.Type.ToEnum<PaymentTypes>(), payment);
		}

		/// <summary>
		/// Validates the given payment.
		/// </summary>
		/// <param name="payment">The payment.</param>
		/// <param name="config">The client configuration.</param>
		/// <returns>The validation report</returns>
		public static IValidationReport Validate(this IAtomicPayment payment, IUserConfig config)
		{
			// The type conversion matches AddTypeInformation, so validation rules follow the same
			// PaymentTypes value.
			return InterfaceProvider
				.Provide<IPaymentValidator>()
				.Validate(config, payment.Type.ToEnum<PaymentTypes>(), payment);
		}

		/// <summary>
		/// Store the given payment.
		/// </summary>
		/// <param name="payment">The payment.</param>
		/// <param name="config">The client configuration.</param>
		/// <param name="provider">The engine provider.</param>
		/// <returns>Success of the storage operation.</returns>
		public static bool AddToStore(this IAtomicPayment payment, IUserConfig config, IEngineProvider provider)
		{
			// The payment is keyed by its Identification. A false result means the engine did not
			// store it, and the caller treats it as rejected.
			return provider.Get<IPaymentEngine>().CreatePayment(config, payment.Identification, payment);
		}
	}
}
