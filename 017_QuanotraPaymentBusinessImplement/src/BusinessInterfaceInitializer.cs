/*
 * Wires the payment business layer together by registering one concrete instance per business
 * interface with InterfaceProvider, so other code can later get implementations through
 * InterfaceProvider.Provide instead of constructing them. The registrations cover payment
 * factories, payment validation and generation, parsers and classifiers for status reports,
 * notifications, BVR, V11, DTA and bank statements, and finance and checksum helpers. Initialize
 * must run before any of these interfaces is requested, or those lookups have nothing registered
 * to return.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Bvr;
using Quanotra.Payment.Business.Dta;
using Quanotra.Payment.Business.Implementation.Bvr;
using Quanotra.Payment.Business.Implementation.Dta;
using Quanotra.Payment.Business.Implementation.Notification;
using Quanotra.Payment.Business.Implementation.Payment.Factories;
using Quanotra.Payment.Business.Implementation.Payment.Generation;
using Quanotra.Payment.Business.Implementation.Payment.Validation;
using Quanotra.Payment.Business.Implementation.Statement;
using Quanotra.Payment.Business.Implementation.StatusReport;
using Quanotra.Payment.Business.Implementation.Utils;
using Quanotra.Payment.Business.Notification;
using Quanotra.Payment.Business.Payment.Factories;
using Quanotra.Payment.Business.Payment.Generation;
using Quanotra.Payment.Business.Payment.Validation;
using Quanotra.Payment.Business.Statement;
using Quanotra.Payment.Business.StatusReport;
using Quanotra.Payment.Business.Utils;

namespace Quanotra.Payment.Business.Implementation
{
	/// <summary>
	/// Holds no instance state; it only groups the static registration step.
	/// </summary>
	public sealed class BusinessInterfaceInitializer
	{
		/// <summary>
		/// Each call constructs fresh instances, so what a second call does to earlier
		/// registrations depends on how InterfaceProvider.Register handles an interface that is
		/// already registered.
		/// </summary>
		public static void Initialize()
		{
			// The scheme-specific payment factories come first, with IPaymentTypeFactory
			// registered alongside them.
			InterfaceProvider.Register<IBankIsPaymentFactory>(new BankIsPaymentFactory());
			InterfaceProvider.Register<IChequePaymentFactory>(new ChequePaymentFactory());
			InterfaceProvider.Register<IDomesticForeignCurrencyPaymentFactory>(
				new DomesticForeignCurrencyPaymentFactory());
			InterfaceProvider.Register<IDomesticPaymentFactory>(new DomesticPaymentFactory());
			InterfaceProvider.Register<IDomesticPostalOrderPaymentFactory>(
				new DomesticPostalOrderPaymentFactory());
			InterfaceProvider.Register<IInternationalPaymentFactory>(new InternationalPaymentFactory());
			InterfaceProvider.Register<IIsrPaymentFactory>(new IsrPaymentFactory());
			InterfaceProvider.Register<IPostalIsPaymentFactory>(new PostalIsPaymentFactory());
			InterfaceProvider.Register<ISepaPaymentFactory>(new SepaPaymentFactory());
			InterfaceProvider.Register<IPaymentTypeFactory>(new PaymentTypeFactory());

			// Services that check, generate and write out payment orders.
			InterfaceProvider.Register<IPaymentValidator>(
				new PaymentValidator());
			InterfaceProvider.Register<IPaymentGenerator>(new PaymentGenerator());
			InterfaceProvider.Register<IPaymentFileFactory>(new PaymentFileFactory());

			// Inbound formats are mostly registered as parser and classifier pairs; V11 and DTA
			// get only a parser.
			InterfaceProvider.Register<IStatusReportParser>(new StatusReportParser());
			InterfaceProvider.Register<IStatusReportClassifier>(new StatusReportClassifier());

			InterfaceProvider.Register<INotificationParser>(new NotificationParser());
			InterfaceProvider.Register<INotificationClassifier>(new NotificationClassifier());

			InterfaceProvider.Register<IBvrParser>(new BvrParser());
			InterfaceProvider.Register<IBvrClassifier>(new BvrClassifier());
			InterfaceProvider.Register<IV11Parser>(new V11Parser());

			InterfaceProvider.Register<IDtaParser>(new DtaParser());

			InterfaceProvider.Register<IStatementParser>(new StatementParser());
			InterfaceProvider.Register<IStatementClassifier>(new StatementClassifier());

			// Finance and checksum helpers shared by the other services.
			InterfaceProvider.Register<IFinanceUtilsFactory>(new FinanceUtilsFactory());
			InterfaceProvider.Register<IChecksumUtils>(new ChecksumUtils());
		}
	}
}
