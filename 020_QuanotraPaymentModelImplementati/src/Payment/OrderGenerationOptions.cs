/*
 * Holds three order generation settings as read-only nullable values; null means unset, which is
 * also what the factory's JSON reader gives for a missing key.
 */
using Quanotra.Payment.Model.Payment;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class OrderGenerationOptions : IOrderGenerationOptions {
        public OrderGenerationOptions(bool? isSalary, bool? batchBooking, AdviceModes? adviceMode) {
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
        }

        public bool? IsSalary { get; }
        public bool? BatchBooking { get; }
        public AdviceModes? AdviceMode { get; }
    }
}
