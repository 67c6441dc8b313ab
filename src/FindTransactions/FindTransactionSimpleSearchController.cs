/*
 * Builds the list of card search types offered in a combo box, filtered by the current user's
 * entitlements. Four entitlements are checked once up front. The localised enum list is then
 * walked and each entry is kept or dropped depending on whether the user holds all four
 * entitlements or only some of them.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionSimpleSearchController : BaseController, IFindTransactionSimpleSearchController
    {
		/// <summary>
		/// Entries come back in the order of the localised list. An empty list is returned when
		/// that list is null, so callers never receive null.
		/// </summary>
		public List<KeyValuePair<Enum,string>> GenerateCardTypeComboBoxDataSource()
        {
			var accessStatementEntitlement = UserHasAccess(SystemEntitlementId.COMSTMT);
			var accessCustomerEntitlement = UserHasAccess(SystemEntitlementId.CUSTTRAN);
			var accessSupplierEntitlement = UserHasAccess(SystemEntitlementId.SUPPTRAN);
			var accessBankTranEntitlement = UserHasAccess(SystemEntitlementId.ENQBANKTRAN);

			// With all four entitlements, only AllCardTransactions and CompanyCardTransactions are
			// kept. Without any one of them, those two are hidden and each specific type appears
			// only for its own entitlement. For example, holding just SUPPTRAN and CUSTTRAN yields
			// the Supplier and Customer entries.
			var hasEntitlementToAllCardTrantypes = accessStatementEntitlement && accessCustomerEntitlement
													&& accessSupplierEntitlement && accessBankTranEntitlement;

            var cardSearchTypes = typeof(CardSearchTypes).GetEnumLocalisedTextList(ProductProfile);
			var dataSource = new List<KeyValuePair<Enum, string>>();

            if (cardSearchTypes == null)
                return dataSource;
            
            foreach (KeyValuePair<Enum, string> keyValuePair in cardSearchTypes)
            {
                // This cast throws InvalidCastException if a key is not a CardSearchTypes value.
                // Any CardSearchTypes member not tested below is never added.
                var cardSearchType = (CardSearchTypes)keyValuePair.Key;

				if (cardSearchType == CardSearchTypes.AllCardTransactions && hasEntitlementToAllCardTrantypes)
				{
					dataSource.Add(keyValuePair);
				}
				else if (cardSearchType == CardSearchTypes.CompanyCardTransactions && hasEntitlementToAllCardTrantypes)
				{
				   dataSource.Add(keyValuePair);
				}
				else if (cardSearchType == CardSearchTypes.SupplierCardTransactions && accessSupplierEntitlement && !hasEntitlementToAllCardTrantypes)
				{
					dataSource.Add(keyValuePair);
				}
				else if (cardSearchType == CardSearchTypes.StatementCardTransactions && accessStatementEntitlement && !hasEntitlementToAllCardTrantypes)
				{
					dataSource.Add(keyValuePair);
				}
				else if (cardSearchType == CardSearchTypes.CustomerCardTransactions && accessCustomerEntitlement && !hasEntitlementToAllCardTrantypes)
				{
					dataSource.Add(keyValuePair);
				}
				else if (cardSearchType == CardSearchTypes.BankCardTransactions && accessBankTranEntitlement && !hasEntitlementToAllCardTrantypes)
				{
					dataSource.Add(keyValuePair);
				}
			}

			return dataSource;
		}

		private bool UserHasAccess(SystemEntitlementId entitlement)
		{
			// Any result other than HasEntitlement.No counts as access.
			return Context.CurrentUser.HasEntitlement(entitlement) != HasEntitlement.No;
        }
  }
}
