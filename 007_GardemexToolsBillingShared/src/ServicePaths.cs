/*
 * Relative folder names, with Windows separators, for invoices, certificates and resources under
 * the user files folder.
 */
namespace Gardemex.Tools.Billing.Shared
{
    public class ServicePaths
    {
        public const string InvoicesDir = @"Fichiers Utilisateur\Factures";
        public const string CertificatesDir = @"Fichiers Utilisateur\Certificats";
        public const string DdResourcesDir = @"Fichiers Utilisateur\Ressources";
    }
}
