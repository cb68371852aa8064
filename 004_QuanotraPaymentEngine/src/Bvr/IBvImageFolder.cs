using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Bvr
{
    /// <summary>
    /// Interface pour le dossier des images de BV
    /// </summary>
    public interface IBvImageFolder
    {
        /// <summary>
        /// Ajout d'une image au dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="files">la liste d'images à ajouter</param>
        /// <returns>les noms des images non ajoutées</returns>
        IEnumerable<string> AddImages(IUserConfig config, params IFile[] files);

        /// <summary>
        /// Suppression d'images dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="filesNames">la liste des noms d'images à supprimer</param>
        void RemoveImages(IUserConfig config, params string[] filesNames);

        /// <summary>
        /// Suppression de toutes les images dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        void DeleteAllImages(IUserConfig config);

        /// <summary>
        /// Récupère la liste de tous les noms des images du dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>la liste de tous les noms des images</returns>
        IEnumerable<string> GetAllImagesNames(IUserConfig config);

        /// <summary>
        /// Récupère une image via son nom de fichier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fileName">le nom de fichier</param>
        IFile GetImage(IUserConfig config, string fileName);

        /// <summary>
        /// Vérifie le fichier avec le nom de fichier donné existe dans le dossier spécifié
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="fileName">le nom de fichier</param>
        /// <returns>true si le fichier existe, false sinon</returns>
        bool ImageExists(IUserConfig config, string fileName);
    }
}
