/*
 * Summarises one order as read-only values. The Guid is non-nullable, so every order has an
 * identifier. The debtor IBAN, title, text, dates, transmission state, DTA flag and generation
 * options may each be null. Dates and options are the IOrderDates and IOrderGenerationOptions
 * objects passed in by the caller.
 */
using Quanotra.Payment.Model.Payment;
using System;

namespace Quanotra.Payment.Model.Implementation.Payment {
    internal sealed class OrderInfo : IOrderInfo {
        public OrderInfo(Guid orderId, string debtorIban, string title, string text, IOrderDates dates, TransmissionStates? transmissionState, bool? isDta, IOrderGenerationOptions generationOptions) {
            this.OrderId = orderId;
            this.DebtorIban = debtorIban;
            this.Title = title;
            this.Text = text;
            this.Dates = dates;
            this.TransmissionState = transmissionState;
            this.IsDta = isDta;
            this.GenerationOptions = generationOptions;
        }

        public Guid OrderId { get; }
        public string DebtorIban { get; }
        public string Title { get; }
        public string Text { get; }
        public IOrderDates Dates { get; }
        public TransmissionStates? TransmissionState { get; }
        public bool? IsDta { get; }
        public IOrderGenerationOptions GenerationOptions { get; }
    }
}
