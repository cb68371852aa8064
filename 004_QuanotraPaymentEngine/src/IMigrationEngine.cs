using Quanotra.Payment.Base.Config;
using System;

namespace Quanotra.Payment.Engine
{
    /// <summary>
    /// Interface pour les migration
    /// </summary>
    public interface IMigrationEngine
    {
        /// <summary>
        /// Tente de faire une migration de la config courante
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>un IObservable avec la progression de la migration</returns>
        IObservable<double> TryMigrate(IUserConfig config);
    }
}
