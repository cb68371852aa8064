/*
 * Holds the user-facing texts as static UserMessage instances, each built from a string array with
 * one entry per language in the order English, French, German, matching indices 0, 1 and 2 in
 * UserLanguages. UserMessage.Get picks the entry at SystemSettings.Language and, for a non-empty
 * argument, appends a space and that argument, which is why texts meant to be followed by a value
 * end with a colon. The exception types and the signing and rounding code read these fields when
 * they build their messages; for example, LogicalErrorException maps server codes onto many of
 * them. A new message needs an entry for every language in the same order, because Get indexes the
 * array directly and a missing index fails only when that message is requested.
 */
using System.Resources;
using Gardemex.Tools.Billing.Shared.Core;

namespace Gardemex.Tools.Billing.Shared.Messages
{
    /// <summary>
    /// This class holds all the possible messages as a string array. The messages
    /// are ordered as follow:
    /// 
    /// 1. English
    /// 2. French
    /// 3. German
    /// 
    /// When a new message is added, the language order must be respected (and modify
    /// the UserLanguages class accordingly.
    /// </summary>
    public static class UserMessages
    {
        /// <summary>
        /// Message showing that the invoice could be processed.
        /// </summary>
        public static UserMessage CorrectMsg = new UserMessage(new string[] 
        {
            "The system successfully processed the transaction",
            "Le système a traité la transaction avec succès.",
            "Das System hat die Transaktion erfolgreich behandelt."
        });

        /// <summary>
        /// Empty message.
        /// </summary>
        public static UserMessage EmptyMsg = new UserMessage(new string[]
        {
            "",
            "",
            ""
        });

        /// <summary>
        /// A File error occurred.
        /// </summary>
        public static UserMessage FileManagerMsg = new UserMessage(new string[] 
        {
            "Unable to access or process the following file:",
            "Impossible d'accéder ou de traiter le fichier suivant:",
            "Zugriff oder Behandlung folgender Datei ist unmöglich:"
        });

        /// <summary>
        /// Amount is incorrect.
        /// </summary>
        public static UserMessage AmountIncorrectMsg = new UserMessage(new string[] 
        {
            "An invoice amount has not been computed correctly. The amount is:",
            "Un montant dans la facture n'a pas été calculé correctement. Le montant est:",
            "Ein Betrag in die Rechnung ist richtig nicht gerechnet worden. Der Betrag ist:"
        });

        /// <summary>
        /// Rounding error too high.
        /// </summary>
        public static UserMessage RoundingIncorrectMsg = new UserMessage(new string[]
        {
            "The error due to the rounding is too high. The error is:",
            "L'erreur d'arrondi est trop importante. L'erreur vaut:",
            "Der Rundungsfehler ist zu hoch. Er beträgt:"
        });

        /// <summary>
        /// Date is incorrect.
        /// </summary>
        public static UserMessage DateMsg = new UserMessage(new string[]
        {
            "The following date is invalid:",
            "La date suivante n'est pas valable:",
            "Das folgende Datum ist ungültig:"
        });

        /// <summary>
        /// Decimal is incorrect.
        /// </summary>
        public static UserMessage DecimalMsg = new UserMessage(new string[]
        {
            "The following amount is incorrect:",
            "Le montant suivant est incorrect:",
            "Der folgende Betrag ist ungültig:"
        });

        /// <summary>
        /// The FIS_BILLER_ID is incorrect.
        /// </summary>
        public static UserMessage BillerIdMsg = new UserMessage(new string[]
        {
            "The Biller Id is incorrect.",
            "Le Biller Id n'est pas correct.",
            "Der Biller Id ist ungültig."
        });

        /// <summary>
        /// The ESR number is incorrect.
        /// </summary>
        public static UserMessage EsrMsg = new UserMessage(new string[]
        {
            "The ESR number is incorrect.",
            "Le numéro BVR n'est pas correct.",
            "Die ESR Nummer is ungültig."
        });

        /// <summary>
        /// The login is incorrect.
        /// </summary>
        public static UserMessage SenderIdMsg = new UserMessage(new string[]
        {
            "The user login information is incorrect.",
            "L'identifiant de l'utilisateur n'est pas correct.",
            "Die Zugriffsdaten sind ungültig."
        });

        /// <summary>
        /// Invoice lines exceeds the number of lines allowed.
        /// </summary>
        public static UserMessage MsgLinesMsg = new UserMessage(new string[]
        {
            "The maximum available amount of lines for a parameter has been reached.",
            "Le nombre de lignes maximales d'un paramètre a été dépassé.",
            "Die Zahl der Linien eines Parameters ist zu hoch."
        });

        /// <summary>
        /// Parameter is too long.
        /// </summary>
        public static UserMessage ParamLengthMsg = new UserMessage(new string[]
        {
            "The following parameter is too long:",
            "Le paramètre suivant est trop long:",
            "Der folgende Parameter ist zu lang:"
        });

        /// <summary>
        /// Mandatory parameter is missing.
        /// </summary>
        public static UserMessage MissingMsg = new UserMessage(new string[]
        {
            "The mandatory parameter is missing:",
            "Le paramètre manque:",
            "Der Parameter fehlt:"
        });

        /// <summary>
        /// Network error.
        /// </summary>
        public static UserMessage NetworkMsg = new UserMessage(new string[]
        {
            "An error occurred while transmitting the invoice.",
            "Il y a eu une erreur lors de la transmission de la facture.",
            "Ein Fehler ist bei der Übertragung der Rechnung aufgetreten."
        });

        /// <summary>
        /// Transaction not validated.
        /// </summary>
        public static UserMessage TransactionNotValidatedMsg = new UserMessage(new string[]
        {
            "The server did not accept the invoice. Please check that all parameters are correct.",
            "Le serveur n'a pas accepté la facture. Veuillez contrôler que tous les paramètres sont corrects.",
            "Der Server hat die Rechnung abgelehnt. Überprüfen Sie bitte alle Parameter."
        });

        /// <summary>
        /// Signature failure.
        /// </summary>
        public static UserMessage SignMsg = new UserMessage(new string[]
        {
            "The electronic signature failed.",
            "La signature électronique de la facture a échoué.",
            "Die Rechnung konnte nicht signiert werden."
        });

        /// <summary>
        /// Xml parsing anomalities.
        /// </summary>
        public static UserMessage XmlParsingMsg = new UserMessage(new string[]
        {
            "The invoice contains format errors and could not be processed.",
            "La facture contient des erreurs de format et n'a pas pu être traitée.",
            "Die Rechnung enthält Fehler und kann nicht behandelt werden."
        });

        /// <summary>
        /// Unsupported OS for some features.
        /// </summary>
        public static UserMessage OsNotSupportedMsg = new UserMessage(new string[]
        {
            "The Operating System does not support some of the application functionalities.",
            "Le système d'exploitation ne supporte pas certaines fonctionnalités du programme.",
            "Das Operating System unterstütz nicht alle Funktionalitäten des Programms."
        });

        /// <summary>
        /// No order file for the specified dueDate.
        /// </summary>
        public static UserMessage NoOrderForDueDateMsg = new UserMessage(new string[]
        {
            "There is no order for the following date:",
            "Il n'y a aucune ordre pour la date suivante:",
            "Es gibt kein Auftrag für dieses Datum:"
        });

        /// <summary>
        /// No order file for the specified dueDate.
        /// </summary>
        public static UserMessage NoUnusedOrderForDueDateMsg = new UserMessage(new string[]
        {
            "No order number is available for this date.",
            "Aucun numéro d'ordre n'est disponible pour cette date.",
            "Es gibt keine Auftragsnummer für dieses Datum:"
        });


        /// <summary>
        /// Defines that this tags is not provided.
        /// </summary>
        public static UserMessage NoPdfFileMsg = new UserMessage(new string[]
        {
            "No PDF file was attached. This invoice is incomplete.",
            "Le fichier PDF manque; cette facture est incomplète.",
            "Die PDF-Datei fehlt; diese Rechnung ist unvollständig."
        });

        /// <summary>
        /// Pdf not found / access deny
        /// </summary>
        public static UserMessage InvalidFileNameMsg = new UserMessage(new string[]
        {
            "The following file name is invalid:",
            "Le nom du fichier suivant n'est pas valable:",
            "Ungültiger Dateiname:"
        });

        /// <summary>
        /// Text for credentials the server refuses. Each entry is a complete sentence with no
        /// trailing colon, so it reads correctly when Get is called without an argument. An
        /// argument would still be appended after a space.
        /// </summary>
        public static UserMessage UserNotAuthorizedMsg = new UserMessage(new string[]
        {
            "The user could not be authentified. Please verify that the login information is correct.",
            "L'utilisateur n'a pas pu être authentifié. Veuillez contrôler que les informations d'identification sont correctes.",
            "Der Benutzer konnte nicht authetifizert werden. Überprüfen Sie die Zugangsdaten."
        });

        /// <summary>
        /// Text for a user that cannot be found, as distinct from UserNotAuthorizedMsg, which
        /// covers a known user whose login details are refused. Every language entry is a full
        /// sentence meant to stand on its own.
        /// </summary>
        public static UserMessage UnknownUserMsg = new UserMessage(new string[]
        {
            "The user could not be found. Please verify that the user information is correct.",
            "L'utilisateur n'a pas pu être trouvé. Veuillez contrôler que les informations concernant l'utilisateur sont correctes.",
            "Der Benutzer konnte nicht findet werden. Überprüfen Sie die Userdaten."
        });

        /// <summary>
        /// Text for an empty user name. The language is chosen only when Get runs, so changing
        /// SystemSettings.Language affects later calls but not strings already produced and stored,
        /// such as the UserMessage field of a BillingException created earlier.
        /// </summary>
        public static UserMessage UsernameMissingMsg = new UserMessage(new string[]
        {
            "The username has not been entered.",
            "L'utilisateur n'a pas été saisi.",
            "Der Benutzername fehlt."
        });

        /// <summary>
        /// Ends with a colon so the server's own error text can be passed to Get. With language 0
        /// and the argument "Bad data", Get returns "The server did not accept the transaction.
        /// Error message: Bad data".
        /// </summary>
        public static UserMessage UnknownYellowbillMsg = new UserMessage(new string[]
        {
            "The server did not accept the transaction. Error message:",
            "Le serveur n'a pas accepté la transaction. Message d'erreur:",
            "Der Server hat die Transaktion abgelehnt. Fehlermeldung:"
        });

        /// <summary>
        /// Chosen by LogicalErrorException for server code "-1". The text tells the user the
        /// invoice failed format validation on the server side and asks them to recheck the
        /// parameters; it takes no argument.
        /// </summary>
        public static UserMessage SchemaValidationMsg = new UserMessage(new string[]
        {
            "The invoice format has not been validated. Please check that all parameters are correct.",
            "Le format de la facture électronique n'a pas été validé. Veuillez contrôler que tous les paramètres ont été entrés correctement.",
            "Die Rechunung konnte nicht validiert werden. Überprüfen Sie bitte alle Parameter."
        });

        /// <summary>
        /// Chosen for server code "-2". The text reports that the invoice signature was not
        /// accepted and points the user to their certificate, which is the input handed to the
        /// signing tool.
        /// </summary>
        public static UserMessage SignatureUnverifiedMsg = new UserMessage(new string[]
        {
            "The invoice was not correctly signed. Please check your certificate.",
            "La facture électronique n'a pas pu être signée. Veuillez contrôler votre certificat.",
            "Die Rechnung could not be signed. Überprüfen Sie Ihr Zertifikat."
        });
        
        /// <summary>
        /// Chosen for server code "-3", where the server reports the transaction as already
        /// processed. The text carries no identifier, since LogicalErrorException calls Get without
        /// an argument for this code.
        /// </summary>
        public static UserMessage TransactionSentMsg = new UserMessage(new string[]
        {
            "This transaction has already been processed.",
            "Cette transaction a déjà été traitée.",
            "Diese Transaktion wurde schon behandelt."
        });

        /// <summary>
        /// Chosen for server code "-4". It reports an invalid creditworthiness ticket; the
        /// expired-ticket case has its own text under code "-8".
        /// </summary>
        public static UserMessage NoCreditworthinessTicketMsg = new UserMessage(new string[]
        {
            "The creditworthiness ticket is invalid.",
            "Le ticket de solvabilité n'est pas valable.",
            "Das Bonitätsticket ist ungültig."
        });

        /// <summary>
        /// Chosen for server code "-5", where the transaction total exceeds the amount allowed by
        /// the creditworthiness ticket. The text names neither amount, because Get is called with
        /// no argument for this code.
        /// </summary>
        public static UserMessage TotalAmountOnCreditworthinessTicketMsg = new UserMessage(new string[]
        {
            "The total amount of this transaction exceeds the total defined amount for this creditworthiness ticket.",
            "Le total de cette transaction dépasse le total établi pour ce ticket de solvabilité.",
            "Der Betrag dieser Transaktion überschreitet die Limite des Bonitätsticket."
        });

        /// <summary>
        /// Chosen for server code "-6". All three language entries simply call the certificate
        /// invalid, without naming the certificate or its path.
        /// </summary>
        public static UserMessage CertificateFingerprintMsg = new UserMessage(new string[]
        {
            "The certificate is invalid.",
            "Le certificat n'est pas valable.",
            "Das Zertifikat ist ungültig."
        });

        /// <summary>
        /// Chosen for server code "-8". Code "-7" has no case in LogicalErrorException, so it falls
        /// to UnknownCodeMsg rather than to this or any neighbouring ticket message.
        /// </summary>
        public static UserMessage CreditworthinessTicketExpiredMsg = new UserMessage(new string[]
        {
            "The creditworthiness ticket expired.",
            "Le ticket de solvabilité est échu.",
            "Das Bonitätsticket ist abgelaufen."
        });

        /// <summary>
        /// Chosen for server code "-19", where the server rejects the signature timestamp as too
        /// old. That timestamp is the date and time written into the signature block when the
        /// document is signed.
        /// </summary>
        public static UserMessage TimestampOldMsg = new UserMessage(new string[]
        {
            "The signature timestamp is too old.",
            "La date de la signature est trop vieille.",
            "Das Datum der Signatur ist zu alt."
        });

        /// <summary>
        /// Chosen for server code "-31", reporting an invalid creditor id. The French and German
        /// entries keep the term in quotes instead of translating it.
        /// </summary>
        public static UserMessage InvalidCreditIdMsg = new UserMessage(new string[]
        {
            "The creditor id is invalid.",
            "Le 'creditor id' est incorrect.",
            "Die 'Creditor ID' ist ungültig."
        });

        /// <summary>
        /// Shared by server codes "-11" and "-12"; LogicalErrorException maps both cases to this
        /// one field, so the user sees the same text for either code.
        /// </summary>
        public static UserMessage InvoiceTypeNotFoundMsg = new UserMessage(new string[]
        {
            "The invoice type is invalid.",
            "Le type de facture n'est pas valable.",
            "Dieser Rechnungstyp wird nicht unterstützt."
        });

        /// <summary>
        /// Chosen for server code "-15", where the customer type of the invoice differs from the
        /// one recorded on the creditworthiness ticket.
        /// </summary>
        public static UserMessage CustomerTypeMsg = new UserMessage(new string[]
        {
            "The customer type of this invoice does not match the creditworthiness customer type.",
            "Le type de client de cette transaction ne correspond pas au type du ticket de solvabilité.",
            "Der Typ des Rechnungsempfängers entspricht nicht dem des Bonitätstickets."
        });

        /// <summary>
        /// Used by the default case of LogicalErrorException, which passes the unrecognized code to
        /// Get. With language 0 and code "-7", the result is the English sentence ending in "Code:
        /// -7".
        /// </summary>
        public static UserMessage UnknownCodeMsg = new UserMessage(new string[]
        {
            "The server replied with an unkwown error code. More information in the FIS documentation. Code:",
            "Le serveur a renvoyé un code d'erreur inconnu. Veuillez consulter la documentation de FIS. Code:",
            "Der Server hat einen unbekannten Errorcode zurückgegeben. Siehe FIS Dokumentation. Errocode: "
        });

        /// <summary>
        /// Unknown error.
        /// </summary>
        public static UserMessage UnknownErrorMsg = new UserMessage(new string[]
        {
            "An unexpected error occurred. Please check that all parameters are correct.",
            "Le système a rencontré une erreur inattendue. Veuillez vérifier tous les paramètres.",
            "Das System ist auf einen unbekannten Fehler gestossen. Überprüfen Sie bitte alle Parameter."
        });
    }
}
