/*
 * Converts parts of a camt.053 version 4 document into the statement model: amounts, balances,
 * remittance information, parties, accounts, addresses and financial institutions. Each method
 * reads the deserialized XML classes with null-conditional access and hands the pieces to a
 * factory obtained from InterfaceProvider, so those factories must be registered first.
 * ExtractParty and ExtractOwner build on ExtractAddress, ExtractAccount and
 * ExtractFinancialInstitution, skipping a call and passing null when that part of the input is
 * missing.
 */
using System;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Payment.Model.Payment;
using Quanotra.Payment.Model.Payment.Factories;
using Quanotra.Payment.Model.Statement;
using Quanotra.Payment.Model.Statement.Factories;
using Quanotra.Payment.Storage.Log;

namespace Quanotra.Payment.Business.Implementation.Statement
{
	internal static class StatementExtensions
	{
		/// <summary>
		/// Returns the booked amount together with the transaction amount, its currency and the
		/// exchange rate from the amount details; those detail values may be null and are passed on
		/// as such.
		/// </summary>
		public static IAmountInfo ExtractAmount(this EntryTransaction4 transactionDetails, IUserConfig config)
		{
			var amountInfoFactory = InterfaceProvider.Provide<IAmountInfoFactory>();

			var amount = (decimal)transactionDetails?.Amt?.Value;
			var currency = transactionDetails?.Amt?.Ccy;

			var principalAmount = transactionDetails?.AmtDtls?.TxAmt?.Amt?.Value;
			var principalCurrency = transactionDetails?.AmtDtls?.TxAmt?.Amt?.Ccy;
			var xchgRate = transactionDetails?.AmtDtls?.TxAmt?.CcyXchg?.XchgRate;

			return amountInfoFactory.Create(amount, currency, principalAmount, principalCurrency, xchgRate);
		}

		/// <summary>
		/// Scans all balance entries and keeps only coded ones of type OPBD (opening booked) and
		/// CLBD (closing booked); other codes and proprietary types are ignored. If a type appears
		/// twice, the later entry wins. A null array yields a balance with all values null.
		/// </summary>
		public static IBalance ExtractBalance(this CashBalance3[] balanceInfo, IUserConfig config)
		{
			var balanceFactory = InterfaceProvider.Provide<IBalanceFactory>();

			decimal? openingBalance = null;
			decimal? closingBalance = null;
			String referenceCurrency = null;

			if (balanceInfo != null)
			{
				foreach (var balance in balanceInfo)
				{
					var type = balance.Tp?.CdOrPrtry?.Item;

					if (type != null && type is BalanceType12Code)
					{
						switch ((BalanceType12Code)type)
						{
							case BalanceType12Code.OPBD:
								openingBalance = balance.Amt?.Value;
								// The reference currency comes only from the opening balance, so a
								// statement with a closing balance but no opening balance gets no
								// currency.
								referenceCurrency = balance.Amt?.Ccy;
								break;

							case BalanceType12Code.CLBD:
								closingBalance = balance.Amt?.Value;
								break;
						}
					}
				}
			}

			return balanceFactory.Create(openingBalance, closingBalance, referenceCurrency);
		}

		/// <summary>
		/// Unstructured lines take precedence over structured data, and only the first structured
		/// entry is read. Returns null when there is no remittance or neither part is present.
		/// </summary>
		public static IRemittanceInformation ExtractRemittanceInformation(
			this RemittanceInformation7 remittance, IUserConfig config)
		{
			var remittanceInformationFactory = InterfaceProvider.Provide<IRemittanceInformationFactory>();

			if (remittance != null)
			{
				if (remittance.Ustrd != null)
				{
					// Several unstructured lines are joined into one communication text; for
					// example, two entries become two lines separated by the platform newline.
					var unstructuredRemittanceInformation = string.Join(Environment.NewLine, remittance.Ustrd);
					return remittanceInformationFactory.CreateFromCommunication(unstructuredRemittanceInformation);
				}

				if (remittance.Strd != null)
				{
					var item = remittance.Strd?[0]?.CdtrRefInf?.Tp?.CdOrPrtry?.Item;
					// Within the structured entry, additional remittance lines win over the
					// creditor reference.
					if (remittance.Strd?[0]?.AddtlRmtInf != null)
					{
						return remittanceInformationFactory.CreateFromCommunication(string.Join(Environment.NewLine,
							remittance.Strd?[0]?.AddtlRmtInf));
					}
					else if (item != null && item is DocumentType3Code && (DocumentType3Code)item == DocumentType3Code.SCOR) 
					{
						// Only a reference typed SCOR is treated as a creditor reference; any
						// other type, or a missing one, falls back to a plain reference number.
						var creditorReference = remittance.Strd?[0]?.CdtrRefInf?.Ref;
						return remittanceInformationFactory.CreateFromCreditorReference(creditorReference);
					}
					else
					{
						var referenceNumber = remittance.Strd?[0]?.CdtrRefInf?.Ref;
						return remittanceInformationFactory.CreateFromReferenceNumber(referenceNumber);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Not an extension method; every argument may be null, and each missing part becomes null
		/// in the created party.
		/// </summary>
		public static IParty ExtractParty(IUserConfig config, PartyIdentification43 partyInfo,
			CashAccount24 accountInfo, BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo)
		{
			var partyFactory = InterfaceProvider.Provide<IPartyFactory>();

			var name = partyInfo?.Nm;
			var address = partyInfo?.PstlAdr == null ? null : ExtractAddress(partyInfo.PstlAdr, config);

			var account = accountInfo?.Id == null ? null : ExtractAccount(accountInfo.Id, config);
			var bank = financialInstitutionInfo == null
				? null : ExtractFinancialInstitution(financialInstitutionInfo, config);

			return partyFactory.Create(name, address, account, bank);
		}

		/// <summary>
		/// Builds the account owner's party from the owner's name and address, the account
		/// identification and the servicing institution.
		/// </summary>
		public static IParty ExtractOwner(this CashAccount25 ownerInfo, IUserConfig config)
		{
			var partyFactory = InterfaceProvider.Provide<IPartyFactory>();

			var name = ownerInfo?.Ownr?.Nm;
			var address = ownerInfo?.Ownr?.PstlAdr == null
				? null : ExtractAddress(ownerInfo.Ownr.PstlAdr, config);

			var account = ownerInfo?.Id == null ? null : ExtractAccount(ownerInfo.Id, config);

			var bank = ownerInfo?.Svcr == null ? null : ExtractFinancialInstitution(ownerInfo.Svcr, config);

			return partyFactory.Create(name, address, account, bank);
		}

		/// <summary>
		/// A generic identification yields a plain account number, and any other non-null item is
		/// cast to a string and taken as an IBAN. Returns null when no item is set.
		/// </summary>
		public static IAccount ExtractAccount(this AccountIdentification4Choice accountInfo,
			IUserConfig config)
		{
			var accountFactory = InterfaceProvider.Provide<IAccountFactory>();

			if (accountInfo != null && accountInfo.Item != null)
			{
				if (accountInfo.Item is GenericAccountIdentification1)
				{
					return accountFactory.CreateFromNumber(((GenericAccountIdentification1)accountInfo.Item).Id);
				}
				else
				{
					return accountFactory.CreateFromIban((string)accountInfo.Item);
				}
			}

			return null;
		}

		/// <summary>
		/// Copies only street, building number, postal code, town and country; no other fields of
		/// the postal address are read.
		/// </summary>
		public static IAddress ExtractAddress(this PostalAddress6 postalAddressInfo, IUserConfig config)
		{
			var addressFactory = InterfaceProvider.Provide<IAddressFactory>();

			var streetName = postalAddressInfo?.StrtNm;
			var buildingNumber = postalAddressInfo?.BldgNb;
			var postalCode = postalAddressInfo?.PstCd;
			var townName = postalAddressInfo?.TwnNm;
			var country = postalAddressInfo?.Ctry;

			return addressFactory.Create(streetName, buildingNumber, postalCode, townName, country);
		}

		/// <summary>
		/// Returns null unless the institution identification itself is present, even when a branch
		/// is given.
		/// </summary>
		public static IFinancialInstitution ExtractFinancialInstitution(
			this BranchAndFinancialInstitutionIdentification5 financialInstitutionInfo, IUserConfig config)
		{
			var financialInstitutionFactory = InterfaceProvider.Provide<IFinancialInstitutionFactory>();

			if (financialInstitutionInfo != null && financialInstitutionInfo.FinInstnId != null)
			{
				var bic = financialInstitutionInfo.FinInstnId?.BICFI;
				// The institution's own name is preferred, with the branch name as the fallback.
				var name = financialInstitutionInfo.FinInstnId?.Nm ?? financialInstitutionInfo.BrnchId?.Nm;
				var address = financialInstitutionInfo.FinInstnId?.PstlAdr == null ? null : ExtractAddress(financialInstitutionInfo.FinInstnId.PstlAdr, config);

				var clearingMemberId = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.MmbId;
				var clearingSystemIdentification = financialInstitutionInfo.FinInstnId?.ClrSysMmbId?.ClrSysId?.Item;

				// The postal code comes from the other-identification Id and is applied after
				// construction, together with the BIC.
				var postalCode = financialInstitutionInfo.FinInstnId?.Othr?.Id;

				var bank = financialInstitutionFactory.CreateFromAll(name, address, clearingSystemIdentification, clearingMemberId);
				return bank.WithPostalCode(postalCode).WithBic(bic);
			}

			return null;
		}
	}
}
