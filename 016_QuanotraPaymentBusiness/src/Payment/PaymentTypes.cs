namespace Quanotra.Payment.Business.Payment
{
    /// <summary>
    /// Payment kinds; IPaymentTypeFactory and IPaymentValidator use these to pick the rules
    /// applied.
    /// </summary>
    public enum PaymentTypes
    {
        /// <summary>
        ///     Un paiement de type IS via un compte bancaire.
        /// </summary>
        BankIsPayment,

        /// <summary>
        ///     Un paiement de type chèque bancaire.
        /// </summary>
        ChequePayment,

        /// <summary>
        ///     Un paiement domestique en monnaie étrangère.
        /// </summary>
        DomesticForeignCurrencyPayment,
        /// <summary>
        ///     Un paiement domestique (suisse) en CHF.
        /// </summary>
        DomesticPayment,

        /// <summary>
        ///     Un paiement domestique (suisse) par mandat postal.
        /// </summary>
        DomesticPostalOrderPayment,

        /// <summary>
        ///     Un paiement international en monnaie étrangère.
        /// </summary>
        InternationalPayment,

        /// <summary>
        ///     Un paiement de type ISR.
        /// </summary>
        IsrPayment,

        /// <summary>
        ///     Un paiement de type IS via un compte postal.
        /// </summary>
        PostalIsPayment,

        /// <summary>
        /// A SEPA payment; ISepaPaymentFactory takes no currency for it.
        /// </summary>
        SepaPayment
    }
}
