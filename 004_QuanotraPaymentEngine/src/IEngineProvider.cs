using System;

namespace Quanotra.Payment.Engine
{
    /// <summary>
    /// Interface abstraite pour trouver n'importe quel type d'engine
    /// </summary>
    public interface IEngineProvider : IDisposable
    {
        /// <summary>
        /// Méthode générique pour récupérer n'importe quel type d'engine
        /// </summary>
        /// <returns>l'engine récupéré</returns>
        T Get<T>();

        /// <summary>
        /// Méthode pour récupérer n'importe quel type d'engine, sans importer la définition du type d'engine à retourner
        /// </summary>
        /// <param name="type">le type d'engine à retourner</param>
        /// <returns>l'engine récupéré</returns>
        IEngine Get(Type type);
    }

    /// <summary>
    /// Permet de créer un EngineProvider adapté à la configuration
    /// </summary>
    public interface IEngineProviderFactory
    {
        /// <summary>
        /// Crée un EngineProvider adapté à la configuration
        /// </summary>
        /// <returns>l'EngineProvider adapté à la configuration</returns>
        IEngineProvider Create(Base.Config.IUserConfig config);
    }
}
