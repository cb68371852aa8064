/*
 * Holds four order timestamps: creation, transmission, last modification and archiving. Each is
 * nullable, so any can be left unset, and no check is made on their order.
 */
using Quanotra.Payment.Model.Payment;
using System;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class OrderDates : IOrderDates {
        public OrderDates(DateTime? creationDate, DateTime? transmissionDate, DateTime? lastModificationDate, DateTime? archivingDate) {
            this.CreationDate = creationDate;
            this.TransmissionDate = transmissionDate;
            this.LastModificationDate = lastModificationDate;
            this.ArchivingDate = archivingDate;
        }

        public DateTime? CreationDate { get; }
        public DateTime? TransmissionDate { get; }
        public DateTime? LastModificationDate { get; }
        public DateTime? ArchivingDate { get; }
    }
}
