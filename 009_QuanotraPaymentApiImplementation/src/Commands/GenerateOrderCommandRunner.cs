/*
 * Builds and stores the payment file for one order. GenerateOrder reads the order info and picks a
 * path. A DTA order reuses the raw file the raw file engine already holds, and that file is only
 * registered in the temporary files folder. Any other order gets a file generated from its
 * Released payments; the file is validated, recorded as a definition plus a raw file, and
 * registered. Both paths end in a commit, and both check cancellation only just before touching
 * the store, so generation and validation still run after a cancellation.
 */
using Quanotra.Payment.Base.Utils;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Quanotra.Payment.Api.Implementation.Commands
{
    /// <summary>
    /// Stores an order's payment file, either as the raw file already held for a DTA order or by
    /// generating it from released payments.
    /// </summary>
    class GenerateOrderCommandRunner : CommandRunner<GenerateOrderCommand>
    {
        public override async Task Run()
        {
            await GenerateOrder().ConfigureAwait(false);

            Logger.WriteLine
            (
                Command.UserConfig,
                string.Format
                (
                    CultureInfo.InvariantCulture,
                    "Api::CommandProcessor - Generation of the order with id {0} correctly executed",
                    Command.OrderId.ToString()
                )
            );
        }

        async Task GenerateOrder()
        {
            var engine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();

            var orderInfo = engine.GetOrderInfo(Command.UserConfig, Command.OrderId);

            // IsDta is nullable: null and false both fall through to the normal path, and only an
            // explicit true takes the DTA path.
            if (orderInfo.IsDta != null)
            {
                if (orderInfo.IsDta == true)
                {
                    var dtaFile = GenerateDtaOrder(orderInfo);

                    await WriteDtaOrderToStore(dtaFile).ConfigureAwait(false);
                    // Returning here skips generation and validation, so the DTA file is stored as
                    // it is.
                    return;
                }
            }

            var paymentFile = GenerateNormalOrder(orderInfo);

            // Validation runs before any store write, so if it throws, neither the definition nor
            // the raw file has been registered yet.
            ValidatePaymentFile(paymentFile);

            await WriteNormalOrderToStore(paymentFile).ConfigureAwait(false);
        }

        IFile GenerateDtaOrder(Model.Payment.IOrderInfo orderInfo)
        {
            var rawPaymentFileEngine = this.EngineProvider.Get<Engine.Payment.IRawPaymentFileEngine>();

            // The same false flag is passed here as to AddRawFile in WriteNormalOrderToStore.
            return rawPaymentFileEngine.GetRawFile
            (
                Command.UserConfig,
                false,
                Command.OrderId
            );
        }

        async Task WriteDtaOrderToStore(IFile dtaFile)
        {
            // When cancelled before writing, nothing is registered or committed, and Run still
            // logs success.
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            // Register the file (to delete it afterwards if necessary)
            this.EngineProvider.Get<Engine.Tff.ITemporaryFilesFolder>()
                .AddFiles(Command.UserConfig, new[] { dtaFile });

            await this.EngineProvider.Get<Engine.ICommitEngine>()
                .ApplyChanges(Command.UserConfig, $"Store order file from order with id {Command.OrderId}")
                .ConfigureAwait(false);
        }

        Business.Payment.Generation.IPaymentFile GenerateNormalOrder(Model.Payment.IOrderInfo orderInfo)
        {
            var paymentGenerator = Base.InterfaceProvider.Provide<Business.Payment.Generation.IPaymentGenerator>();

            // Only Released payments (where AddPayments puts them) go into the file; the
            // observable is read as a plain sequence for the generator.
            var paymentsWaiting = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>()
                .GetPaymentsFromOrder
                (
                    Command.UserConfig,
                    Command.OrderId,
                    Engine.Payment.PaymentStatuses.Released
                )
                .ToEnumerable();

            // The generation options come from the order info already read in GenerateOrder, so
            // the order is not looked up again here.
            return paymentGenerator.Generate
            (
                Command.UserConfig,
                Command.OrderId,
                paymentsWaiting,
                orderInfo.GenerationOptions
            );
        }

        void ValidatePaymentFile(Business.Payment.Generation.IPaymentFile file)
        {
            var paymentFileFactory = Base.InterfaceProvider.Provide<Business.Payment.Generation.IPaymentFileFactory>();
            paymentFileFactory.ValidatePaymentFile(Command.UserConfig, file);
        }

        async Task WriteNormalOrderToStore(Business.Payment.Generation.IPaymentFile paymentFile)
        {
            if (this.Token.IsCancellationRequested)
            {
                return;
            }

            var paymentEngine = this.EngineProvider.Get<Engine.Payment.IPaymentEngine>();
            var rawPaymentFileEngine = this.EngineProvider.Get<Engine.Payment.IRawPaymentFileEngine>();

            // The raw file is produced before any engine call, so the stored raw file and the
            // temporary folder entry both refer to this one file object.
            var file = paymentFile.GenerateRawFile(Command.UserConfig);

            // Register the payment file
            paymentEngine.SetPaymentFileDefinition(Command.UserConfig, Command.OrderId, paymentFile.Definition);
            rawPaymentFileEngine.AddRawFile(Command.UserConfig, false, Command.OrderId, file);

            // Register the file (to delete it afterwards if necessary)
            this.EngineProvider.Get<Engine.Tff.ITemporaryFilesFolder>()
                .AddFiles(Command.UserConfig, new[] { file });

            // One commit covers the definition, the raw file and the temporary folder
            // registration.
            await this.EngineProvider.Get<Engine.ICommitEngine>()
                .ApplyChanges(Command.UserConfig, $"Store order file from order with id {Command.OrderId.ToString()}")
                .ConfigureAwait(false);
        }
    }
}
