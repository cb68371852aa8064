/*
 * Keeps payment orders and pending payments as JSON files in a per-user store under a Payments
 * root. Pending holds payments not yet placed in an order. Each Orders/<order id> folder holds
 * info.json, an optional pfd.json, a committed marker file and one folder per payment status.
 * Public methods turn each operation into store reads, writes, moves and deletes, and wrap
 * StoreException in EngineOperationException with an error code for that operation. Payments go
 * from Pending into an order's Released list and then to Accepted, Rejected or Executed, and every
 * move rewrites info.json through ModifyOrderInfo so its modification date follows the change. The
 * class holds no order data in fields of its own, so each call reads the current files.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Engine.Exceptions;
using Quanotra.Payment.Engine.Implementation.Utils;
using Quanotra.Payment.Engine.Payment;
using Quanotra.Payment.Base;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Storage.Exceptions;
using Quanotra.Payment.Storage.File;
using Quanotra.Payment.Storage.Store;
using Quanotra.Payment.Base.Utils;

namespace Quanotra.Payment.Engine.Implementation.Payment
{
    /// <summary>
    /// A class containing the methods to edit the content of the Payments container
    /// </summary>
    internal class PaymentEngine : Engine, IPaymentEngine
    {
        #region Editing methods

        #region Order editing methods

        /// <see cref="IPaymentEngine.CreateOrder"/>
        public void CreateOrder(IUserConfig config, Guid orderId, string debtorIban, string title, string text, bool isSalary, bool? batchBooking, AdviceModes? adviceMode)
        {
            // Only StoreException is wrapped by this handler. The EngineOperationException thrown
            // by the checks inside passes straight out to the caller, and the other editing
            // methods follow the same pattern.
            try
            {
                // An order exists when its folder is present. After AbortOrder removes that
                // folder, the same id can be created again.
                if (OrderExists(config, orderId))
                    throw new EngineOperationException("Order already exists", EngineOperationException.Errors.OrderAlreadyExists);

                // A null, empty or whitespace-only title is refused, while the text has no such
                // check.
                if (String.IsNullOrWhiteSpace(title))
                    throw new EngineOperationException($"Could not create the order with id {orderId} because no title is specified", 
                        EngineOperationException.Errors.MissingMandatoryOrderInformation);

                // The pattern allows only uppercase ASCII letters and digits, at least one of
                // them. "AB12" passes, while "ab12", "AB 12" and an empty string fail. No length
                // or checksum is checked.
                if (!IbanPattern.Match(debtorIban).Success)
                    throw new EngineOperationException("Invalid IBAN format", EngineOperationException.Errors.InvalidIbanFormat);

                // Orders/<id>/info.json is the single metadata record that GetOrderInfo and
                // ModifyOrderInfo later read and rewrite.
                string path = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "info.json");
                IOrderInfoFactory factory = InterfaceProvider.Provide<IOrderInfoFactory>();
                // One timestamp fills all four date slots, so the transmission and archiving dates
                // hold the creation time until SetOrderTransmissionState or ArchiveOrder
                // overwrites them.
                DateTime now = DateTime.Now;
                // A new order starts Untransmitted with the DTA flag false, and SetOrderAsDta is
                // the only path here that sets that flag.
                IOrderInfo orderInfo = factory.Create(orderId, debtorIban, title, text,
                    InterfaceProvider.Provide<IOrderDatesFactory>().Create(now, now, now, now),
                    TransmissionStates.Untransmitted, false,
                    InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(isSalary, batchBooking, adviceMode));
                
                // The JSON is stored as UTF-8 bytes, and every reader in this class decodes it
                // with ToUTF8String.
                Store.WriteFile(config, path, factory.ExportToJson(orderInfo).ToUTF8Bytes());
            }
            catch (StoreException exception)
            {
                // The StoreException is kept as the inner exception so the storage cause stays
                // visible to the caller.
                throw new EngineOperationException($"Could not create the order with id {orderId}", EngineOperationException.Errors.CouldNotCreateOrder,
                    exception);
            }
        }
        
        /// <see cref="IPaymentEngine.ModifyOrder"/>
        public void ModifyOrder(IUserConfig config, Guid orderId, string title, string text, bool isSalary, bool? batchBooking, AdviceModes? adviceMode)
        {
            try
            {
                // GetOrderInfo returns null for a missing order, which is then reported by the
                // existence check below. A null stored state counts as Untransmitted.
                if ((GetOrderInfo(config, orderId)?.TransmissionState ?? TransmissionStates.Untransmitted) != TransmissionStates.Untransmitted)
                    throw new EngineOperationException($"Order with id {orderId} is committed", EngineOperationException.Errors.OrderCommitted);

                // The title is checked only after both the state check and the existence check, so
                // a committed order reports OrderCommitted even when no title is given.
                if (!OrderExists(config, orderId))
                    throw new EngineOperationException("Order does not exist", EngineOperationException.Errors.OrderDoesNotExist);
                else if (String.IsNullOrWhiteSpace(title))
                    throw new EngineOperationException($"Could not modify the order with id {orderId} because no title is specified",
                        EngineOperationException.Errors.MissingMandatoryOrderInformation);

                // Title and text replace the stored values only when they are non-null, so a null
                // text keeps the old text instead of clearing it. The debtor IBAN cannot be
                // changed, and ModifyOrderInfo still stamps a new modification date.
                ModifyOrderInfo(config, orderId, title, text, null, null, null, InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(isSalary, batchBooking, adviceMode));
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not modify order with id {orderId}", EngineOperationException.Errors.CouldNotModifyOrder,
                    exception);
            }
        }

        /// <see cref="IPaymentEngine.SetOrderTransmissionState"/>
        public void SetOrderTransmissionState(IUserConfig config, Guid orderId, TransmissionStates newTransmissionState)
        {
            try
            {
                // The committed check runs before the existence check, so an order without the
                // committed marker fails with OrderNotCommitted. Changing the transmission state
                // therefore needs CommitOrder first.
                if (!IsOrderCommitted(config, orderId))
                    throw new EngineOperationException($"Order with id {orderId} is not committed", EngineOperationException.Errors.OrderNotCommitted);

                // A return to Untransmitted is allowed only while no payment sits in Accepted,
                // Rejected or Executed and the current state is not Automatically, the state
                // ChangePaymentStatus sets on the first status move. Any other target state passes
                // with no further checks.
                if (!OrderExists(config, orderId))
                    throw new EngineOperationException("Order does not exist", EngineOperationException.Errors.OrderDoesNotExist);
                else if (newTransmissionState == TransmissionStates.Untransmitted && (Store.GetAllFilesNames(config, GetStatusPath(config, orderId, PaymentStatuses.Accepted)).Count() 
                    > 0 || Store.GetAllFilesNames(config, GetStatusPath(config, orderId, PaymentStatuses.Rejected)).Count() > 0
                    || Store.GetAllFilesNames(config, GetStatusPath(config, orderId, PaymentStatuses.Executed)).Count() > 0))
                    throw new EngineOperationException($"Cannot set to Untransmitted state the order with id {orderId} because there are payments in a state other than Released", 
                        EngineOperationException.Errors.BadOrderTransmissionState);
                else if (newTransmissionState == TransmissionStates.Untransmitted && (GetOrderInfo(config, orderId).TransmissionState ?? TransmissionStates.Untransmitted)
                    == TransmissionStates.Automatically)
                    throw new EngineOperationException($"Cannot set to Untransmitted state the order with id {orderId} because it has been transmitted automatically",
                        EngineOperationException.Errors.CannotSetUntransmittedAutomaticallyTransmittedOrder);
                
                // Only the transmission date is given, set to now. Creation and archiving dates
                // stay as stored because their slots are null, and ModifyOrderInfo sets the third
                // slot itself.
                ModifyOrderInfo(config, orderId, null, null, newTransmissionState, null, InterfaceProvider.Provide<IOrderDatesFactory>().Create(null, DateTime.Now, null, null), null);
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not set to the new transmission state order with id {orderId}", EngineOperationException.Errors.CouldNotModifyOrder,
                    exception);
            }
        }

        /// <see cref="IPaymentEngine.SetOrderAsDta"/>
        public void SetOrderAsDta(IUserConfig config, Guid orderId)
        {
            try
            {
                // DTA marking is refused once the committed marker exists, so it has to happen
                // before CommitOrder.
                if (IsOrderCommitted(config, orderId))
                    throw new EngineOperationException($"Order with id {orderId} is committed", EngineOperationException.Errors.OrderNotCommitted);

                if (!OrderExists(config, orderId))
                    throw new EngineOperationException("Order does not exist", EngineOperationException.Errors.OrderDoesNotExist);

                // Only the isDta argument is set. No call here passes false, and a null always
                // keeps the stored flag.
                ModifyOrderInfo(config, orderId, null, null, null, true, null, null);
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not set as Dta order with id {orderId}", EngineOperationException.Errors.CouldNotModifyOrder,
                    exception);
            }
        }
        
        /// <see cref="IPaymentEngine.CommitOrder"/>
        public void CommitOrder(IUserConfig config, Guid orderId)
        {
            try
            {
                // Nothing here checks for an existing marker, the transmission state or the
                // payments in the order.
                if (!OrderExists(config, orderId))
                    throw new EngineOperationException("Order does not exist", EngineOperationException.Errors.OrderDoesNotExist);

                // Commitment is recorded only by this file. Its contents are never read, because
                // IsOrderCommitted only tests that the file is present.
                string path = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "committed");
                Store.WriteFile(config, path, "committed".ToUTF8Bytes());
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not commit order with id {orderId}", EngineOperationException.Errors.CouldNotCommitOrder,
                    exception);
            }
        }

        /// <see cref="IPaymentEngine.AbortOrder"/>
        public void AbortOrder(IUserConfig config, Guid orderId)
        {
            try
            {
                if (!OrderExists(config, orderId))
                    throw new EngineOperationException("Order does not exist", EngineOperationException.Errors.OrderDoesNotExist);

                // The whole order folder, which holds info.json, pfd.json, the marker and the
                // status folders, is passed to DeleteFolder. Nothing is moved back to Pending
                // first, and no committed or transmission check applies.
                Store.DeleteFolder(config, GetOrderPath(config, orderId));
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not abort the order with id {orderId}", EngineOperationException.Errors.CouldNotAbortOrder,
                    exception);
            }
        }

        /// <see cref="IPaymentEngine.ArchiveOrder"/>
        public void ArchiveOrder(IUserConfig config, Guid orderId)
        {
            try
            {
                // An order that is Untransmitted, or has no stored state, skips the payment check
                // and can be archived at once. Any other state needs the check below.
                if (!OrderExists(config, orderId))
                    throw new EngineOperationException("Order does not exist", EngineOperationException.Errors.OrderDoesNotExist);
                else if ((GetOrderInfo(config, orderId).TransmissionState ?? TransmissionStates.Untransmitted) != TransmissionStates.Untransmitted)
                {
                    // A transmitted order can be archived only when every payment has settled,
                    // meaning none is left in Released or Accepted.
                    if (Store.GetAllFilesNames(config, GetStatusPath(config, orderId, PaymentStatuses.Released)).Count() > 0 ||
                        Store.GetAllFilesNames(config, GetStatusPath(config, orderId, PaymentStatuses.Accepted)).Count() > 0)
                        throw new EngineOperationException($"Cannot archive the order with id {orderId} because there are payments in a state other than Rejected or Executed",
                            EngineOperationException.Errors.BadOrderArchivingState);
                }

                // Only the archiving date is set. No files are moved or deleted, so the order is
                // still listed by GetOrdersIds afterwards.
                ModifyOrderInfo(config, orderId, null, null, null, null, InterfaceProvider.Provide<IOrderDatesFactory>().Create(null, null, null, DateTime.Now), null);
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not archive the order with id {orderId}", EngineOperationException.Errors.CouldNotArchiveOrder,
                    exception);
            }
        }
        #endregion

        #region Payment editing methods
        /// <see cref="IPaymentEngine.SetPaymentsAccepted"/>
        public IEnumerable<string> SetPaymentsAccepted(IUserConfig config, Guid orderId, params string[] paymentsIds)
        {
            // The result holds only the ids that were actually moved. Ids not in Released are
            // skipped without error, and an unknown order gives an empty list instead of an
            // exception.
            List<string> setPayments = new List<string>();
            if (OrderExists(config, orderId))
                foreach (string paymentId in paymentsIds)
                    try
                    {
                        if (PaymentExists(config, orderId, PaymentStatuses.Released, paymentId))
                        {
                            // ChangePaymentStatus may first switch the order to Automatically,
                            // which throws EngineOperationException for an uncommitted order. The
                            // handler below does not catch that exception, and moves already made
                            // in this call stay in place.
                            ChangePaymentStatus(config, orderId, PaymentStatuses.Released, PaymentStatuses.Accepted, paymentId);
                            // With all arguments null, ModifyOrderInfo rewrites info.json with the
                            // same data and a new modification date.
                            ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                            setPayments.Add(paymentId);
                        }
                    } 
                    catch (PaymentMoveException exception)
                    {
                        // A failed move ends the loop, and the ids moved earlier in this call are
                        // not returned to the caller.
                        throw new EngineOperationException($"Could not set some of the payments of the order with id {orderId} to the Accepted state",
                            EngineOperationException.Errors.CouldNotSetPaymentsAccepted, exception);
                    }
            return setPayments;
        }

        /// <see cref="IPaymentEngine.SetPaymentsRejected"/>
        public IEnumerable<string> SetPaymentsRejected(IUserConfig config, Guid orderId, params string[] paymentsIds)
        {
            List<string> setPayments = new List<string>();
            if (OrderExists(config, orderId))
                foreach (string paymentId in paymentsIds)
                    try
                    {
                        // Released is tried before Accepted. A payment already Rejected or
                        // Executed matches neither and is skipped.
                        if (PaymentExists(config, orderId, PaymentStatuses.Released, paymentId))
                        {
                            ChangePaymentStatus(config, orderId, PaymentStatuses.Released, PaymentStatuses.Rejected, paymentId);
                            ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                            setPayments.Add(paymentId);
                        }
                        else if (PaymentExists(config, orderId, PaymentStatuses.Accepted, paymentId))
                        {
                            // A payment the bank accepted can still be rejected later, so Accepted
                            // is a valid source here.
                            ChangePaymentStatus(config, orderId, PaymentStatuses.Accepted, PaymentStatuses.Rejected, paymentId);
                            ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                            setPayments.Add(paymentId);
                        }
                    }
                    catch (PaymentMoveException exception)
                    {
                        throw new EngineOperationException($"Could not set some of the payments of the order with id {orderId} to the Rejected state", 
                            EngineOperationException.Errors.CouldNotSetPaymentsRejected, exception);
                    }
            return setPayments;
        }

        /// <see cref="IPaymentEngine.SetPaymentsExecuted"/>
        public IEnumerable<string> SetPaymentsExecuted(IUserConfig config, Guid orderId, params string[] paymentsIds)
        {
            List<string> setPayments = new List<string>();
            if (OrderExists(config, orderId))
                foreach (string paymentId in paymentsIds)
                    try
                    {
                        // Executed can be reached from Released or Accepted but not from Rejected,
                        // so a rejected payment stays rejected.
                        if (PaymentExists(config, orderId, PaymentStatuses.Released, paymentId))
                        {
                            ChangePaymentStatus(config, orderId, PaymentStatuses.Released, PaymentStatuses.Executed, paymentId);
                            ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                            setPayments.Add(paymentId);
                        }
                        else if (PaymentExists(config, orderId, PaymentStatuses.Accepted, paymentId))
                        {
                            // The same two-source pattern as SetPaymentsRejected, each move
                            // followed by a modification-date refresh.
                            ChangePaymentStatus(config, orderId, PaymentStatuses.Accepted, PaymentStatuses.Executed, paymentId);
                            ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                            setPayments.Add(paymentId);
                        }
                    }
                    catch (PaymentMoveException exception)
                    {
                        throw new EngineOperationException($"Could not set some of the payments of the order with id {orderId} to the Executed state", 
                            EngineOperationException.Errors.CouldNotSetPaymentsExecuted, exception);
                    }
            return setPayments;
        }
        #endregion

        #endregion
        #region Order querying methods
        /// <see cref="IPaymentEngine.IsOrderCommitted"/>
        public bool IsOrderCommitted(IUserConfig config, Guid orderId)
        {
            // Only the presence of the marker file is tested. OrderExists is not consulted.
            string committedMarkerPath = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "committed");
            return Store.FileDoesExist(config, committedMarkerPath);
        }
        
        /// <see cref="IPaymentEngine.OrderExists"/>
        public bool OrderExists(IUserConfig config, Guid orderId)
        {
            // An order counts as existing when its folder is present, whether or not info.json is
            // in it.
            return Store.FolderDoesExist(config, GetOrderPath(config, orderId));
        }

        /// <see cref="IPaymentEngine.GetOrdersIds"/>
        public IEnumerable<Guid> GetOrdersIds(IUserConfig config)
        {
            // Each subfolder name is parsed as a Guid, which matches the N format written by
            // GetOrderPath. A folder with any other name makes new Guid throw FormatException when
            // the sequence is enumerated, because Select runs lazily.
            return Store.GetAllSubfoldersNames(config, GetOrdersPath()).Select((name) => new Guid(name));
        }

        /// <see cref="IPaymentEngine.GetOrderInfo"/>
        public IOrderInfo GetOrderInfo(IUserConfig config, Guid orderId)
        {
            // A missing order gives null instead of an exception. ModifyOrder and
            // CheckPendingPaymentDebtorIban handle that null with the ?. operator.
            if (OrderExists(config, orderId))
            {
                IOrderInfoFactory factory = InterfaceProvider.Provide<IOrderInfoFactory>();
                string infoPath = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "info.json");
                return factory.CreateFromJson(Store.GetFileContent(config, infoPath).Content.ToUTF8String());
            }
            else
                return null;
        }
        #endregion
        #region Payment File definition methods

        /// <see cref="IPaymentEngine.PaymentFileDefinitionExists"/>
        public bool PaymentFileDefinitionExists(IUserConfig config, Guid orderId)
        {
            // pfd.json sits next to info.json in the order folder.
            string definitionPath = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "pfd.json");
            return Store.FileDoesExist(config, definitionPath);
        }

        /// <see cref="IPaymentEngine.SetPaymentFileDefinition"/>
        public bool SetPaymentFileDefinition(IUserConfig config, Guid orderId, IPaymentFileDefinition paymentFileDefinition)
        {
            // A missing order gives false instead of an exception, and no check is made for an
            // existing definition before the write.
            if (OrderExists(config, orderId))
            {
                string path = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "pfd.json");
                IPaymentFileDefinitionFactory factory = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();
                Store.WriteFile(config, path, factory.ExportToJson(paymentFileDefinition).ToUTF8Bytes());
                return true;
            }
            else
                return false;
        }

        /// <see cref="IPaymentEngine.GetPaymentFileDefinition"/>
        public IPaymentFileDefinition GetPaymentFileDefinition(IUserConfig config, Guid orderId)
        {
            // Unlike SetPaymentFileDefinition, nothing checks for the order or the file here, so a
            // missing pfd.json surfaces as whatever the store read throws.
            // GetAllPaymentFileDefinitions relies on that to skip orders without a definition.
            string definitionPath = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "pfd.json");
            IPaymentFileDefinitionFactory factory = InterfaceProvider.Provide<IPaymentFileDefinitionFactory>();
            return factory.CreateFromJson(Store.GetFileContent(config, definitionPath).Content.ToUTF8String());
        }

        /// <see cref="IPaymentEngine.GetAllPaymentFileDefinitions"/>
        public IObservable<IPaymentFileDefinition> GetAllPaymentFileDefinitions(IUserConfig config)
        {
            // The loop runs inside the function Rx calls on subscription, and that function
            // returns an already-completed task holding an empty disposable. Every definition is
            // therefore pushed before that task exists.
            return Observable.Create<IPaymentFileDefinition>((observer, ct) =>
            {
                try
                {
                    foreach (Guid orderId in GetOrdersIds(config))
                    {
                        // The token is checked only between orders, so a cancel during one read
                        // takes effect at the next order.
                        if (ct.IsCancellationRequested)
                            break;
                        // Any exception from reading, parsing or delivering one definition is
                        // swallowed. Orders without pfd.json are left out silently and the
                        // sequence keeps going.
                        try
                        {
                            observer.OnNext(GetPaymentFileDefinition(config, orderId));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // A cancelled run ends with TaskCanceledException through OnError instead of
                    // OnCompleted, so subscribers see the stop as an error.
                    if (ct.IsCancellationRequested)
                    {
                        observer.OnError(new TaskCanceledException(nameof(GetAllPaymentFileDefinitions)));
                    }
                    else
                        observer.OnCompleted();
                }
                catch (Exception e)
                {
                    // Reached by failures outside the per-order try, such as listing the orders or
                    // parsing a folder name as a Guid.
                    observer.OnError(e);
                }
                return Task.FromResult(Disposable.Empty);
            });
        }
        #endregion
        #region Payment querying methods
        /// <see cref="IPaymentEngine.PaymentExists"/>
        public bool PaymentExists(IUserConfig config, Guid orderId, PaymentStatuses status, string paymentId)
        {
            // A payment exists in a status when its file is in that status folder, so callers test
            // each folder separately.
            return Store.FileDoesExist(config, GetPaymentPath(config, orderId, status, paymentId));
        }
        
        /// <see cref="IPaymentEngine.GetPaymentContent"/>
        public IAtomicPayment GetPaymentContent(IUserConfig config, Guid orderId, PaymentStatuses status, string paymentId)
        {
            IAtomicPaymentFactory factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
            // No existence check is made, so the status given must be the one the payment is
            // actually in.
            return factory.CreateFromJson(Store.GetFileContent(config, GetPaymentPath(config, orderId, status, paymentId)).Content.ToUTF8String());
        }

        /// <see cref="IPaymentEngine.GetPaymentsFromOrderCount"/>
        public int GetPaymentsFromOrderCount(IUserConfig config, Guid orderId, PaymentStatuses status)
        {
            // Count on the observable yields a single int, and ToTask().Result blocks until the
            // store's sequence completes. A failure comes out wrapped in AggregateException.
            return Store.GetAllFiles(config, GetStatusPath(config, orderId, status)).Count().ToTask().Result;
        }

        /// <see cref="IPaymentEngine.GetPaymentsFromOrder"/>
        public IObservable<IAtomicPayment> GetPaymentsFromOrder(IUserConfig config, Guid orderId, PaymentStatuses status)
        {
            IAtomicPaymentFactory factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
            // The factory is resolved once, when this method is called. Parsing runs for each file
            // as the store emits it, so invalid JSON ends the sequence with an error from the
            // Select.
            return Store.GetAllFiles(config, GetStatusPath(config, orderId, status)).Select((file) => factory.CreateFromJson(file.Content.ToUTF8String()));
        }
        #endregion

        #region Internal editing methods
        /// <summary>
        /// An auxiliary method to move a payment in an order between statuses
        /// </summary>
        /// <param name="config">Current configuration of the user</param>
        /// <param name="orderId">Order of the payment</param>
        /// <param name="oldStatus">Current status of the payment</param>
        /// <param name="newStatus">New status to be set</param>
        /// <param name="paymentId">Identifier of the payment</param>
        private void ChangePaymentStatus(IUserConfig config, Guid orderId, PaymentStatuses oldStatus, PaymentStatuses newStatus, string paymentId)
        {
            // A missing or Untransmitted state is switched to Automatically before the
            // file moves, so any status change marks the order as transmitted. That call throws
            // OrderNotCommitted unless the "committed" marker exists, and it throws before the
            // move, so the payment stays in its old list. The order info is read up to three times
            // here.
            if (!GetOrderInfo(config, orderId).TransmissionState.HasValue || (GetOrderInfo(config, orderId).TransmissionState.HasValue 
                && GetOrderInfo(config, orderId).TransmissionState == TransmissionStates.Untransmitted))
                SetOrderTransmissionState(config, orderId, TransmissionStates.Automatically);
            // Only the store failure of the move becomes PaymentMoveException, which the
            // SetPayments methods catch. Errors from the state change above keep their own type.
            try
            {
                // Payment ids stay the file names, so the same id identifies the payment in both
                // status folders.
                Store.MoveFile(config, GetPaymentPath(config, orderId, oldStatus, paymentId), GetPaymentPath(config, orderId, newStatus, paymentId));
            }
            catch (StoreException exception)
            {
                throw new PaymentMoveException($"Could not move the payment with id {paymentId} from the {oldStatus} to the {newStatus} list", exception);
            }
        }

        /// <summary>
        /// Helper method for getting the expected relative path of a payment giving it's order, state and id
        /// </summary>
        /// <param name="config">Current configuration of the user</param>
        /// <param name="orderId">Order of the payment</param>
        /// <param name="status">State of the payment</param>
        /// <param name="paymentId">Identifier of the payment</param>
        /// <returns>The path of the payment (Payments/Orders/OrderId/StatusId/PaymentId)</returns>
        private string GetPaymentPath(IUserConfig config, Guid orderId, PaymentStatuses status, string paymentId)
        {
            // CheckFileName runs on the id before it becomes a path segment. Every method that
            // reaches a payment file in an order passes through here.
            StorageUtils.Instance.CheckFileName(config, paymentId);

            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetStatusPath(config, orderId, status), paymentId);
        }

        /// <summary>
        /// Helper method for getting the expected relative path of a status giving it's order and state
        /// </summary>
        /// <param name="config">Current configuration of the user</param>
        /// <param name="orderId">Order of the status</param>
        /// <param name="status">The identifier of the status wanted</param>
        /// <returns>The path of the status (Payments/Orders/OrderId/StatusId)</returns>
        private string GetStatusPath(IUserConfig config, Guid orderId, PaymentStatuses status)
        {
            // Status folders take the enum member name, for example Orders/<id>/Released, so
            // renaming a member changes which folder is read.
            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), status.ToString());
        }
        
        /// <summary>
        /// Helper method for getting the expected relative path of an order giving it's state
        /// </summary>
        /// <param name="config">Current configuration of the user</param>
        /// <param name="orderId">The identifier of the order wanted</param>
        /// <returns>The path of the order (Payments/Orders/OrderId)</returns>
        private string GetOrderPath(IUserConfig config, Guid orderId)
        {
            // The N format gives 32 hex digits without hyphens, which GetOrdersIds parses back
            // with new Guid.
            string orderIdStr = orderId.ToString("N");
            StorageUtils.Instance.CheckFileName(config, orderIdStr);

            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrdersPath(), orderIdStr);
        }

        /// <summary>
        /// Gets the orders path
        /// </summary>
        /// <returns>The orders path (Payments/Orders/)</returns>
        private string GetOrdersPath()
        {
            // Orders sits beside Pending under the same container root.
            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetContainerPath(), "Orders");
        }
        
        /// <summary>
        /// An auxiliary method to modify an order
        /// </summary>
        /// <param name="config">Current configuration of the user</param>
        /// <param name="orderId">The order identifier</param>
        /// <param name="title">The new title (if given)</param>
        /// <param name="text">The new order description (if given)</param>
        /// <param name="transmissionState">The new transmission state (if given)</param>
        /// <param name="isDta">Whether or not set the order as DTA</param>
        /// <param name="dates">The new dates (if given)</param>
        /// <param name="generationOptions">The new generation options (if given)</param>
        private void ModifyOrderInfo(IUserConfig config, Guid orderId, string title, string text, TransmissionStates? transmissionState, bool? isDta, 
            IOrderDates dates, IOrderGenerationOptions generationOptions)
        {
            // The stored info is read, every non-null argument is merged over it, and the whole
            // record is written back. A null argument always means keep the stored value, so no
            // field can be cleared through this method.
            string infoPath = InterfaceProvider.Provide<IFileSystem>().CombinePath(GetOrderPath(config, orderId), "info.json");
            IOrderInfoFactory factory = InterfaceProvider.Provide<IOrderInfoFactory>();
            IOrderInfo oldContent = factory.CreateFromJson(Store.GetFileContent(config, infoPath).Content.ToUTF8String());

            // The order id and debtor IBAN are always carried over, and the third date slot is
            // always set to now, so even an all-null call changes the file. Example: dates =
            // Create(null, t, null, null) keeps the creation and archiving dates, sets the
            // transmission date to t and the third slot to the current time.
            IOrderInfo newContent = factory.Create(orderId, oldContent.DebtorIban, title ?? oldContent.Title, text ?? oldContent.Text,
                InterfaceProvider.Provide<IOrderDatesFactory>().Create(dates?.CreationDate ?? oldContent.Dates.CreationDate,
                    dates?.TransmissionDate ?? oldContent.Dates.TransmissionDate, DateTime.Now,
                    dates?.ArchivingDate ?? oldContent.Dates.ArchivingDate),
                transmissionState ?? oldContent.TransmissionState, isDta ?? oldContent.IsDta,
                InterfaceProvider.Provide<IOrderGenerationOptionsFactory>().Create(generationOptions?.IsSalary ?? oldContent.GenerationOptions.IsSalary,
                    generationOptions?.BatchBooking ?? oldContent.GenerationOptions.BatchBooking, generationOptions?.AdviceMode ?? oldContent.GenerationOptions.AdviceMode));

            // info.json is overwritten with the full merged record.
            Store.WriteFile(config, infoPath, factory.ExportToJson(newContent).ToUTF8Bytes());
        }
        #endregion

        #region Pending payment editing methods

        /// <see cref="IPaymentEngine.CreatePayment"/>
        public bool CreatePayment(IUserConfig config, string paymentId, IAtomicPayment content)
        {
            // The JSON export runs outside the try, so a failure there is not wrapped in
            // EngineOperationException.
            string jsonContent = InterfaceProvider.Provide<IAtomicPaymentFactory>().ExportToJson(content);
            try
            {
                // CanFindPayment searches Pending and all four status folders of every order, so
                // an id already used anywhere gets false instead of a write. The cost grows with
                // the number of orders.
                if(!CanFindPayment(config, paymentId))
                {
                    Store.WriteFile(config, GetPendingPaymentPath(config, paymentId), jsonContent.ToUTF8Bytes());
                    return true;
                }
                else
                    return false;
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException($"Could not add to the Pending list the payment with id {paymentId}",
                    EngineOperationException.Errors.CouldNotCreatePayment, exception);
            }
        }

        /// <see cref="IPaymentEngine.DeletePayments"/>
        public IEnumerable<string> DeletePayments(IUserConfig config, params string[] paymentsIds)
        {
            // Only pending payments can be deleted. Ids that sit in an order, or are found
            // nowhere, are skipped and left out of the result.
            List<string> deletedPayments = new List<string>();
            foreach (string paymentId in paymentsIds)
                try
                {
                    if (PendingPaymentExists(config, paymentId))
                    {
                        Store.RemoveFile(config, GetPendingPaymentPath(config, paymentId));
                        deletedPayments.Add(paymentId);
                    }
                }
                catch (StoreException exception)
                {
                    throw new EngineOperationException($"Could not remove from the Pending list the payment with id {paymentId}",
                        EngineOperationException.Errors.CouldNotDeletePayment, exception);
                }
            return deletedPayments;
        }

        /// <see cref="IPaymentEngine.AddPayments"/>
        public IEnumerable<string> AddPayments(IUserConfig config, Guid orderId, params string[] paymentsIds)
        {
            List<string> releasedPayments = new List<string>();
            foreach (string paymentId in paymentsIds)
                try
                {
                    // The committed check sits inside the loop, so it repeats for each id and
                    // never runs for an empty id list. The EngineOperationException it throws is
                    // not caught by the StoreException handler.
                    if (IsOrderCommitted(config, orderId))
                        throw new EngineOperationException($"Order with id {orderId} is committed", EngineOperationException.Errors.OrderNotCommitted);

                    // The IBAN check also covers a missing order: GetOrderInfo returns null, the
                    // comparison fails and the id is skipped without error. Both checks run before
                    // any file is moved.
                    if (PendingPaymentExists(config, paymentId) && CheckPendingPaymentDebtorIban(config, orderId, paymentId))
                    {
                        // The payment file keeps its id as its name and lands in the order's
                        // Released list.
                        Store.MoveFile(config, GetPendingPaymentPath(config, paymentId), GetPaymentPath(config, orderId, PaymentStatuses.Released, paymentId));
                        ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                        releasedPayments.Add(paymentId);
                    }
                }
                catch (StoreException exception)
                {
                    throw new EngineOperationException($"Could not release the payment with id {paymentId} into the order with id {orderId}", 
                        EngineOperationException.Errors.CouldNotAddPaymentToOrder, exception);
                }
            return releasedPayments;
        }

        /// <see cref="IPaymentEngine.RemovePayments"/>
        public IEnumerable<string> RemovePayments(IUserConfig config, Guid orderId, params string[] paymentsIds)
        {
            List<string> unreleasedPayments = new List<string>();
            foreach (string paymentId in paymentsIds)
                try
                {
                    // The same committed rule as in AddPayments applies, so payments can leave an
                    // order only before CommitOrder.
                    if (IsOrderCommitted(config, orderId))
                        throw new EngineOperationException($"Order with id {orderId} is committed", EngineOperationException.Errors.OrderNotCommitted);

                    // Only Released payments go back to Pending. Once accepted, rejected or
                    // executed, a payment stays in the order.
                    if (PaymentExists(config, orderId, PaymentStatuses.Released, paymentId))
                    {
                        Store.MoveFile(config, GetPaymentPath(config, orderId, PaymentStatuses.Released, paymentId), GetPendingPaymentPath(config, paymentId));
                        ModifyOrderInfo(config, orderId, null, null, null, null, null, null);
                        unreleasedPayments.Add(paymentId);
                    }
                }
                catch (StoreException exception)
                {
                    throw new EngineOperationException($"Could not unrelease the payment with id {paymentId} from the order with id {orderId}", 
                        EngineOperationException.Errors.CouldNotRemovePaymentFromOrder, exception);
                }
            return unreleasedPayments;
        }

        /// <see cref="IPaymentEngine.DeletePendingPayments"/>
        public void DeletePendingPayments(IUserConfig config)
        {
            try
            {
                // The Pending folder is removed as a whole, not file by file, so the per-payment
                // checks of DeletePayments are skipped. Payments already in orders are not
                // touched.
                Store.DeleteFolder(config, GetPendingPath());
            }
            catch (StoreException exception)
            {
                throw new EngineOperationException("Could not delete all pending payments", EngineOperationException.Errors.CouldNotDeletePayment,
                    exception);
            }
        }
        #endregion

        #region Pending payment querying methods
        /// <see cref="IPaymentEngine.PendingPaymentExists"/>
        public bool PendingPaymentExists(IUserConfig config, string paymentId)
        {
            // The shared path helper puts paymentId through the same name check used for every
            // pending path.
            return Store.FileDoesExist(config, GetPendingPaymentPath(config, paymentId));
        }

        /// <see cref="IPaymentEngine.GetPendingPaymentContent"/>
        public IAtomicPayment GetPendingPaymentContent(IUserConfig config, string paymentId)
        {
            IAtomicPaymentFactory factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
            return factory.CreateFromJson(Store.GetFileContent(config, GetPendingPaymentPath(config, paymentId)).Content.ToUTF8String());
        }
        
        /// <see cref="IPaymentEngine.GetPendingPaymentsCount"/>
        public int GetPendingPaymentsCount(IUserConfig config)
        {
            // Only file names are counted, without reading any contents.
            return Store.GetAllFilesNames(config, GetPendingPath()).Count();
        }

        /// <see cref="IPaymentEngine.GetPendingPayments"/>
        public IObservable<IAtomicPayment> GetPendingPayments(IUserConfig config)
        {
            IAtomicPaymentFactory factory = InterfaceProvider.Provide<IAtomicPaymentFactory>();
            // As in GetPaymentsFromOrder, each file is parsed only when the store emits it.
            return Store.GetAllFiles(config, GetPendingPath()).Select((file) => factory.CreateFromJson(file.Content.ToUTF8String()));
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Helper method for getting the expected relative path of a Pending payment giving it's id
        /// </summary>
        /// <param name="config">Current configuration of the user</param>
        /// <param name="paymentId">The identifier of the payment wanted</param>
        /// <returns>The path of the pending payment (Payments/Pending/PaymentId)</returns>
        private string GetPendingPaymentPath(IUserConfig config, string paymentId)
        {
            StorageUtils.Instance.CheckFileName(config, paymentId);

            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetPendingPath(), paymentId);
        }
        
        /// <summary>
        /// Helper method for getting the Pending path
        /// </summary>
        /// <returns>The pending path (Payments/Pending/)</returns>
        private string GetPendingPath()
        {
            return InterfaceProvider.Provide<IFileSystem>().CombinePath(GetContainerPath(), "Pending");
        }

        /// <summary>
        /// Checks that the Iban from the payment is equal to the one from the destination order
        /// </summary>
        /// <param name="config">Current configuration of th user</param>
        /// <param name="orderId">The destination order id</param>
        /// <param name="paymentId">The Pending payment id</param>
        /// <returns>Whether the Ibans are the same or not</returns>
        private bool CheckPendingPaymentDebtorIban(IUserConfig config, Guid orderId, string paymentId)
        {
            // The pending payment is read first, so a missing pending file fails here. AddPayments
            // calls this only after PendingPaymentExists.
            IAtomicPayment paymentContent = GetPendingPaymentContent(config, paymentId);
            string orderDebtorIban = GetOrderInfo(config, orderId)?.DebtorIban;
            // The payment IBAN is uppercased and its spaces removed, while the order IBAN is
            // compared as stored. Orders made by CreateOrder already contain neither lowercase
            // letters nor spaces. Example: "ab12 34" becomes "AB1234" and matches an order IBAN of
            // "AB1234".
            string paymentCreditorIban = paymentContent.Debtor?.Account?.Iban?.ToUpper()?.Replace(" ", "");

            // A null anywhere on the Debtor, Account or Iban chain, or a missing order, makes the
            // check return false instead of throwing.
            return orderDebtorIban != null && paymentCreditorIban != null && orderDebtorIban == paymentCreditorIban;
        }
        #endregion
        
        /// <see cref="IPaymentEngine"/>
        public PaymentEngine(IStore store)
            : base(store)
        { }

        /// <see cref="Engine.Dispose"/>
        public override void Dispose()
        { }

        /// <summary>
        /// Gets the container path
        /// </summary>
        /// <returns>The container path (Payments)</returns>
        private string GetContainerPath()
        {
            // Every path built in this class starts from this fixed relative root.
            return "Payments";
        }

        /// <see cref="IPaymentEngine.CanFindPayment"/>
        public bool CanFindPayment(IUserConfig config, string paymentId)
        {
            // Pending is checked first, and the method returns as soon as any location matches.
            if (PendingPaymentExists(config, paymentId))
                return true;
            // All orders are enumerated here, so a non-Guid folder name under Orders throws from
            // this loop, and from CreatePayment through it.
            foreach (Guid orderId in GetOrdersIds(config))
                if (PaymentExists(config, orderId, PaymentStatuses.Released, paymentId) || PaymentExists(config, orderId, PaymentStatuses.Accepted, paymentId) 
                    || PaymentExists(config, orderId, PaymentStatuses.Rejected, paymentId) || PaymentExists(config, orderId, PaymentStatuses.Executed, paymentId))
                    return true;
            return false;
        }

        /// <summary>
        /// Regular expression used to check the IBAN format
        /// </summary>
        static readonly Regex IbanPattern = new Regex(@"^[A-Z0-9]+$");
    }
}
