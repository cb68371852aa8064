using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System;

namespace Quanotra.Payment.Engine.Tff
{
    /// <summary>
    /// Interface pour le dossier des fichiers temporaires du logiciel
    /// </summary>
    public interface ITemporaryFilesFolder
    {
        /// <summary>
        /// Ajout de fichiers au dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="files">la liste de fichiers à ajouter</param>
        void AddFiles(IUserConfig config, params IFile[] files);

        /// <summary>
        /// Suppression de fichiers dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="filesNames">la liste des noms des fichiers à supprimer</param>
        void RemoveFiles(IUserConfig config, params string[] filesNames);

        /// <summary>
        /// Suppression de tous les fichiers dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        void DeleteAllFiles(IUserConfig config);

        /// <summary>
        /// Récupère le nombre de fichiers dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>le nombre de fichiers</returns>
        int GetFilesCount(IUserConfig config);

        /// <summary>
        /// Récupère la liste des fichiers du dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>la liste des fichiers</returns>
        IObservable<IFile> GetAllFiles(IUserConfig config);

        /// <summary>
        /// Récupère un fichier via son nom de fichier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fileName">le nom du fichier à récupérer</param>
        IFile GetFile(IUserConfig config, string fileName);

        /// <summary>
        /// Vérifie le fichier avec le nom de fichier donné existe dans le dossier spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fileName">le nom de fichier</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool FileExists(IUserConfig config, string fileName);
    }
}
