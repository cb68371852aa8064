namespace Quanotra.Payment.Model.Payment
{
    /// <summary>
    /// Interface pour les options de génération de l'ordre.
    /// </summary>
    public interface IOrderGenerationOptions
    {
        /// <summary>
        /// Ordre pour des salaires.
        /// </summary>
        bool? IsSalary { get; }

        /// <summary>
        /// Mettre au débit en une fois.
        /// </summary>
        bool? BatchBooking { get; }

        /// <summary>
        /// Type d'avis de débit choisit.
        /// </summary>
        AdviceModes? AdviceMode { get; }
    }
}
