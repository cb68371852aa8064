/*
 * Registers one implementation object for each model factory interface with InterfaceProvider,
 * keyed by the interface given as the type argument. Initialize is the only member and takes no
 * input. Each call builds a fresh instance of every factory and hands it over, so what a second
 * call does depends on how InterfaceProvider handles a repeated registration. Factory classes such
 * as StatementReportFactory and StatusReportFactory are internal, so outside code can reach them
 * only through these registrations. Every constructor here is parameterless, so no factory is
 * given another at creation.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Model.Account.Factories;
using Quanotra.Payment.Model.Bvr;
using Quanotra.Payment.Model.Implementation.Account.Factories;
using Quanotra.Payment.Model.Implementation.Bvr;
using Quanotra.Payment.Model.Implementation.Notification.Factories;
using Quanotra.Payment.Model.Implementation.Payment.Factories;
using Quanotra.Payment.Model.Implementation.Sorting;
using Quanotra.Payment.Model.Implementation.StatusReport.Factories;
using Quanotra.Payment.Model.Implementation.Statement.Factories;
using Quanotra.Payment.Model.Notification.Factories;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Model.Sorting;
using Quanotra.Payment.Model.Sorting.Factories;
using Quanotra.Payment.Model.StatusReport.Factories;
using Quanotra.Payment.Model.Statement.Factories;

namespace Quanotra.Payment.Model.Implementation {
    public static class ModelInterfaceInitializer {
        public static void Initialize() {
            // The blank lines only group related registrations; reordering them changes no
            // argument passed to any constructor.
            InterfaceProvider.Register<IAccountFactory>(new AccountFactory());
            InterfaceProvider.Register<IAddressFactory>(new AddressFactory());
            InterfaceProvider.Register<IAtomicPaymentFactory>(new AtomicPaymentFactory());
            InterfaceProvider.Register<IOrderInfoFactory>(new OrderInfoFactory());
            InterfaceProvider.Register<IOrderDatesFactory>(new OrderDatesFactory());
            InterfaceProvider.Register<IOrderGenerationOptionsFactory>(new OrderGenerationOptionsFactory());
            InterfaceProvider.Register<IFinancialInstitutionFactory>(new FinancialInstitutionFactory());
            InterfaceProvider.Register<IPartyFactory>(new PartyFactory());
            InterfaceProvider.Register<IRemittanceInformationFactory>(new RemittanceInformationFactory());
            InterfaceProvider.Register<IPaymentFileDefinitionFactory>(new PaymentFileDefinitionFactory());


            // StatusReportFactory here and StatementReportFactory below build their JSON
            // serializer settings as instance fields, once per instance created in this method.
            InterfaceProvider.Register<IStatusReportFactory>(new StatusReportFactory());
            InterfaceProvider.Register<IStatusReportMessageFactory>(new StatusReportMessageFactory());


            InterfaceProvider.Register<INotificationReportFactory>(new NotificationReportFactory());


            InterfaceProvider.Register<IBvrNotificationFactory>(new BvrNotificationFactory());


            InterfaceProvider.Register<IAmountInfoFactory>(new AmountInfoFactory());
            InterfaceProvider.Register<IStatementFactory>(new StatementFactory());
            InterfaceProvider.Register<IStatementReportFactory>(new StatementReportFactory());
            InterfaceProvider.Register<IBalanceFactory>(new BalanceFactory());


            InterfaceProvider.Register<IAccountInfoFactory>(new AccountInfoFactory());
            InterfaceProvider.Register<IPostFinanceCredentialsFactory>(new PostFinanceCredentialsFactory());


            InterfaceProvider.Register<ISortingInfoFactory>(new SortingInfoFactory());
        }
    }
}
