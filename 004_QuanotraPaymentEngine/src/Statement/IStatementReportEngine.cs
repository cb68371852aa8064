using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Model.Statement;
using System;
using System.Collections.Generic;

namespace Quanotra.Payment.Engine.Statement
{
    /// <summary>
    /// Interface pour le dossier de l'engine des reports de relevés
    /// </summary>
    public interface IStatementReportEngine
    {
        /// <summary>
        /// Ajout d'une StatementReport au dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="statementReports">les StatementReports d'états à ajouter</param>
        /// <returns>les ids des StatementReport non ajoutées</returns>
        IEnumerable<string> AddStatementReports(IUserConfig config, params IStatementReport[] statementReports);

        /// <summary>
        /// Suppression d'une StatementReport du dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="statementReportsIds">les Ids des StatementReport à supprimer</param>
        void RemoveStatementReports(IUserConfig config, params string[] statementReportsIds);

        /// <summary>
        /// Suppression de toutes les StatementReports
        /// </summary>
        /// <param name="config">la configuration</param>
        void DeleteAllStatementReports(IUserConfig config);

        /// <summary>
        /// Récupère une StatementReport via son id
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="statementReportId">l'id de la StatementReport</param>
        IStatementReport GetStatementReport(IUserConfig config, string statementReportId);

        /// <summary>
        /// Vérifie si la StatementReport spécifié existe déjà dans le dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <param name="statementReportId">l'id de la StatementReport</param>
        bool StatementReportExists(IUserConfig config, string statementReportId);

        /// <summary>
        /// Récupère toutes les StatementReports du dossier
        /// </summary>
        /// <param name="config">la configuration</param>
        /// <returns>les StatementReports</returns>
        IObservable<IStatementReport> GetStatementReports(IUserConfig config);
    }
}
