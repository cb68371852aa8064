/*
 * Extension methods that pull BVR fields out of camt.053 and camt.054 V4 data: rejection codes,
 * BVR reference numbers, transaction identifications, debtor and creditor parties, and mapped
 * transaction codes. Most extractors come in two overloads, one per message schema, with the same
 * logic applied to types of the same name. Each one tolerates a null receiver and returns null
 * when nothing usable is found. Parties are built through an IPartyFactory obtained from
 * InterfaceProvider, and their address, account and institution parts come from further extension
 * methods.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;

namespace Quanotra.Payment.Business.Implementation.Bvr.Parsers
{
    internal static class BvrExtensions
    {
        /// <summary>
        /// Matches an entire text consisting of "?REJECT?" followed by exactly one digit, capturing
        /// that digit; e.g. "?REJECT?5" yields "5", while "?REJECT?12" or leading text does not
        /// match.
        /// </summary>
        private static readonly Regex RejectionCodePattern = new Regex(@"^\?REJECT\?([0-9])$");
        /// <summary>
        /// Lookup from the incoming proprietary code to the code placed on the notification; some
        /// pass through unchanged ("01" → "01") and others are remapped ("03" → "02").
        /// </summary>
        private static readonly Dictionary<string, string>
            TransactionCodesTable = new Dictionary<string, string>
            {
                {"01", "01"},
                {"03", "02"},
                {"04", "11"},
                {"11", "03"},
                {"14", "13"},
                {"21", "21"},
                {"23", "23"},
                {"31", "31"},
                {"06", "06"},
                {"46", "46"}
            };

        /// <summary>
        /// Returns the captured digit of the first line that matches the rejection pattern,
        /// scanning in array order; null when the array is null or no line matches.
        /// </summary>
        public static string ExtractRejectionCode(this string[] unstructuredRemittanceInfo)
        {
            if (unstructuredRemittanceInfo != null)
            {
                foreach (var info in unstructuredRemittanceInfo)
                {
                    var match = RejectionCodePattern.Match(info);

                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scans every structured entry's additional remittance lines in order and returns the
        /// first rejection digit found; entries without additional lines are skipped.
        /// </summary>
        public static string ExtractRejectionCode(this Business.Implementation.Resources.Camt053.V4.StructuredRemittanceInformation9[] structuredRemittanceInfo)
        {
            if (structuredRemittanceInfo != null)
            {
                foreach (var info in structuredRemittanceInfo)
                {
                    if (info.AddtlRmtInf != null)
                    {
                        foreach (var message in info.AddtlRmtInf)
                        {
                            var match = RejectionCodePattern.Match(message);

                            if (match.Success)
                            {
                                return match.Groups[1].Value;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan as the camt.053 overload, for the camt.054 type of the same name.
        /// </summary>
        public static string ExtractRejectionCode(this Business.Implementation.Resources.Camt054.V4.StructuredRemittanceInformation9[] structuredRemittanceInfo)
        {
            if (structuredRemittanceInfo != null)
            {
                foreach (var info in structuredRemittanceInfo)
                {
                    if (info.AddtlRmtInf != null)
                    {
                        foreach (var message in info.AddtlRmtInf)
                        {
                            var match = RejectionCodePattern.Match(message);

                            if (match.Success)
                            {
                                return match.Groups[1].Value;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first structured entry is examined, since the loop returns on its first pass;
        /// its creditor reference has all spaces removed, e.g. "12 34 5" becomes "12345", and a
        /// null or empty array yields null.
        /// </summary>
        public static string ExtractBvrReferenceNumber(
            this Business.Implementation.Resources.Camt054.V4.StructuredRemittanceInformation9[]
                structuredRemittanceInfo
        )
        {
            if (structuredRemittanceInfo != null)
            {
                foreach (var info in structuredRemittanceInfo)
                {
                    return info.CdtrRefInf?.Ref?.Replace(" ", "");
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-entry rule and space stripping as the camt.054 overload.
        /// </summary>
        public static string ExtractBvrReferenceNumber(
            this Business.Implementation.Resources.Camt053.V4.StructuredRemittanceInformation9[]
                structuredRemittanceInfo
        )
        {
            if (structuredRemittanceInfo != null)
            {
                foreach (var info in structuredRemittanceInfo)
                {
                    return info.CdtrRefInf?.Ref?.Replace(" ", "");
                }
            }

            return null;
        }

        /// <summary>
        /// The result shape depends on the client BVR number: when it is set, the first proprietary
        /// reference and the account servicer reference are concatenated, missing parts counting as
        /// empty; when it is not, only the account servicer reference is used.
        /// </summary>
        public static string ExtractIdentification(
            this Business.Implementation.Resources.Camt054.V4.TransactionReferences3 refs,
            string clientBvrNumber
        )
        {
            if (refs != null)
            {
                if (clientBvrNumber != null)
                {
                    return (refs.Prtry?[0]?.Ref ?? "") + (refs.AcctSvcrRef ?? "");
                }

                if (refs.AcctSvcrRef != null)
                {
                    // Keeps at most 23 characters, e.g. a 30-character reference returns its first
                    // 23 and a 10-character one returns unchanged.
                    return refs.AcctSvcrRef.Length <= 23
                        ? refs.AcctSvcrRef
                        : refs.AcctSvcrRef.Substring(0, 23);
                }
            }

            return null;
        }

        /// <summary>
        /// Same rules as the camt.054 overload, including the 23-character cut when no client BVR
        /// number is given.
        /// </summary>
        public static string ExtractIdentification(
            this Business.Implementation.Resources.Camt053.V4.TransactionReferences3 refs,
            string clientBvrNumber
        )
        {
            if (refs != null)
            {
                if (clientBvrNumber != null)
                {
                    return (refs.Prtry?[0]?.Ref ?? "") + (refs.AcctSvcrRef ?? "");
                }

                if (refs.AcctSvcrRef != null)
                {
                    return refs.AcctSvcrRef.Length <= 23
                        ? refs.AcctSvcrRef
                        : refs.AcctSvcrRef.Substring(0, 23);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the debtor from name, postal address, financial institution of the debtor agent
        /// and debtor account, each of which may be missing.
        /// </summary>
        public static IParty ExtractDebtor(this Business.Implementation.Resources.Camt053.V4.EntryTransaction4 details)
        {
            if (details != null)
            {
                var partyFactory = InterfaceProvider.Provide<IPartyFactory>();
                var name = details.RltdPties?.Dbtr?.Nm;
                var address = details?.RltdPties?.Dbtr?.PstlAdr?.ExtractAddress();
                var fi = details?.RltdAgts?.DbtrAgt?.ExtractFinancialInstitution();
                var account = details?.RltdPties?.DbtrAcct?.ExtractAccount();

                // A party is created when at least one of the four parts exists; if all four are
                // null, null is returned instead of an empty party.
                if (name != null || address != null || account != null || fi != null)
                {
                    return partyFactory.Create(name, address, account, fi);
                }
            }

            return null;
        }

        /// <summary>
        /// Same debtor assembly as the camt.053 overload, for camt.054 transaction details.
        /// </summary>
        public static IParty ExtractDebtor(this Business.Implementation.Resources.Camt054.V4.EntryTransaction4 details)
        {
            if (details != null)
            {
                var partyFactory = InterfaceProvider.Provide<IPartyFactory>();
                var name = details.RltdPties?.Dbtr?.Nm;
                var address = details?.RltdPties?.Dbtr?.PstlAdr?.ExtractAddress();
                var fi = details?.RltdAgts?.DbtrAgt?.ExtractFinancialInstitution();
                var account = details?.RltdPties?.DbtrAcct?.ExtractAccount();

                if (name != null || address != null || account != null || fi != null)
                {
                    return partyFactory.Create(name, address, account, fi);
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors the debtor extraction using the creditor, creditor agent and creditor account
        /// fields, with the same any-part-present rule.
        /// </summary>
        public static IParty ExtractCreditor(this Business.Implementation.Resources.Camt053.V4.EntryTransaction4 details)
        {
            if (details != null)
            {
                var partyFactory = InterfaceProvider.Provide<IPartyFactory>();
                var name = details.RltdPties?.Cdtr?.Nm;
                var address = details?.RltdPties?.Cdtr?.PstlAdr?.ExtractAddress();
                var fi = details?.RltdAgts?.CdtrAgt?.ExtractFinancialInstitution();
                var account = details?.RltdPties?.CdtrAcct?.ExtractAccount();

                if (name != null || address != null || account != null || fi != null)
                {
                    return partyFactory.Create(name, address, account, fi);
                }
            }

            return null;
        }
        /// <summary>
        /// Same creditor assembly as the camt.053 overload, for camt.054 transaction details.
        /// </summary>
        public static IParty ExtractCreditor(this Business.Implementation.Resources.Camt054.V4.EntryTransaction4 details)
        {
            if (details != null)
            {
                var partyFactory = InterfaceProvider.Provide<IPartyFactory>();
                var name = details.RltdPties?.Cdtr?.Nm;
                var address = details?.RltdPties?.Cdtr?.PstlAdr?.ExtractAddress();
                var fi = details?.RltdAgts?.CdtrAgt?.ExtractFinancialInstitution();
                var account = details?.RltdPties?.CdtrAcct?.ExtractAccount();

                if (name != null || address != null || account != null || fi != null)
                {
                    return partyFactory.Create(name, address, account, fi);
                }
            }

            return null;
        }

        /// <summary>
        /// Codes absent from the table map to null, e.g. "03" gives "02" while "99" or a null code
        /// gives null.
        /// </summary>
        public static string ExtractTransactionCode(this string code)
        {
            return code != null && TransactionCodesTable.ContainsKey(code)
                ? TransactionCodesTable[code]
                : null;
        }
    }
}
