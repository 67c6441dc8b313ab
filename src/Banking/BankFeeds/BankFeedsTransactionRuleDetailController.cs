/*
 * Edits one bank feed rule. It loads an existing rule from the context's container, or builds a
 * new one, and in both cases fills in any missing fixed condition slots and an account row so the
 * form has rows to bind to. The rule type, the statement line that started the rule and a default
 * account come from the first three entries of EntInfo.Parameters, and each is cached in a field
 * on first read. The rule type then sets the defaults for account type, tax code and card lookups,
 * and the caption. On save, a clone of the bound rule has its blank conditions and zero-account
 * allocations removed (and, for summary rules, the extra allocations) and becomes the container's
 * rule.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
	public class BankFeedsTransactionRuleDetailController : BaseControllerBusinessObject<IBankFeedRuleService, IBankFeedRule, UIBankFeedRule>
	{
		/// <summary>
		/// Lazy caches behind CurrentBankStatementLine, DefaultApplyToAccount and RuleType, filled
		/// from EntInfo.Parameters on first read.
		/// </summary>
		private UIBankFeedStatementLine _currentBankStatementLine;

		private UIAccountLookup _defaultApplyToAccount;

		private BankFeedRuleType? _ruleType;

		public new IBankFeedRuleDetailContext Context => (IBankFeedRuleDetailContext)base.Context;

		public override IBankFeedRule GetDataObject()
		{
			// With no id there is no stored rule to load, so null is returned and no container is
			// looked up.
			if (EntInfo.Id == null)
			{
				return null;
			}
			IBankFeedsRuleContainer containerObject = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
			// A missing container and a container with no rule are treated the same, as a record
			// that no longer exists.
			if (containerObject == null || containerObject.BankFeedRule == null)
			{
				throw new HuxleyUIException(UIExceptionCode.RecordNotFound);
			}
			IList<IBankFeedRuleAccount> bankFeedRuleAccounts = containerObject.BankFeedRule.BankFeedRuleAccounts;
			// An empty account list gets one blank row so the form has a row to show.
			// PrepareClonedDataToSave removes it again when ApplyToAllAccounts is set.
			if (bankFeedRuleAccounts.Count == 0)
			{
				BankFeedRuleAccountEntity ruleAccount = new BankFeedRuleAccountEntity();
				bankFeedRuleAccounts.Add(ruleAccount);
			}
			// Each of these five checks adds a slot only if that field/match pair is missing, so a
			// stored rule ends up with the same five slots GetNewItem creates. Only the "is" slot
			// is prefilled, with the statement line text. Slots left blank are removed again on
			// save.
			if (!containerObject.BankFeedRule.BankFeedRuleConditions.Any((IBankFeedRuleCondition c) => c.CriteriaField == (int)BankFeedRuleCriteriaField.StatementLineDescription && c.CriteriaMatch == (int)BankFeedRuleCriteriaMatch.StringIs))
			{
				containerObject.BankFeedRule.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.StringIs, GetDefaultRuleEntityName()));
			}
			if (!containerObject.BankFeedRule.BankFeedRuleConditions.Any((IBankFeedRuleCondition c) => c.CriteriaField == (int)BankFeedRuleCriteriaField.StatementLineDescription && c.CriteriaMatch == (int)BankFeedRuleCriteriaMatch.NotUsed))
			{
				containerObject.BankFeedRule.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.NotUsed, string.Empty));
			}
			if (!containerObject.BankFeedRule.BankFeedRuleConditions.Any((IBankFeedRuleCondition c) => c.CriteriaField == (int)BankFeedRuleCriteriaField.StatementLineDescription && c.CriteriaMatch == (int)BankFeedRuleCriteriaMatch.StringStartsWith))
			{
				containerObject.BankFeedRule.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.StringStartsWith, string.Empty));
			}
			if (!containerObject.BankFeedRule.BankFeedRuleConditions.Any((IBankFeedRuleCondition c) => c.CriteriaField == (int)BankFeedRuleCriteriaField.StatementLineDescription && c.CriteriaMatch == (int)BankFeedRuleCriteriaMatch.StringContains))
			{
				containerObject.BankFeedRule.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.StringContains, string.Empty));
			}
			if (!containerObject.BankFeedRule.BankFeedRuleConditions.Any((IBankFeedRuleCondition c) => c.CriteriaField == (int)BankFeedRuleCriteriaField.StatementLineAmount && c.CriteriaMatch == (int)BankFeedRuleCriteriaMatch.NotUsed))
			{
				containerObject.BankFeedRule.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineAmount, BankFeedRuleCriteriaMatch.NotUsed, string.Empty));
			}
			return containerObject.BankFeedRule;
		}

		public override IBankFeedRule GetNewItem()
		{
			// Everything below depends on the rule type, so a new rule can't be built without it.
			if (!RuleType.HasValue)
			{
				throw new HuxleyApplicationException(ExceptionCodes.BankFeedRuleTypeUnknown, "BankFeedRuleType is unknown.", Array.Empty<object>());
			}
			Context.GetNewContainerObject();
			BankFeedRuleEntity bankFeedRuleEntity = new BankFeedRuleEntity
			{
				RuleType = (int)RuleType.Value,
				IsActive = true,
				ApplyToAllAccounts = true,
				Priority = 0,
				Name = GetDefaultRuleEntityName()
			};
			// Only the first slot gets a value, the default name taken from the statement line.
			// The other four are empty placeholders that PrepareClonedDataToSave removes if they
			// are still blank.
			bankFeedRuleEntity.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.StringIs, bankFeedRuleEntity.Name));
			bankFeedRuleEntity.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.NotUsed, string.Empty));
			bankFeedRuleEntity.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.StringStartsWith, string.Empty));
			bankFeedRuleEntity.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineDescription, BankFeedRuleCriteriaMatch.StringContains, string.Empty));
			bankFeedRuleEntity.BankFeedRuleConditions.Add(GetNewCondition(BankFeedRuleCriteriaField.StatementLineAmount, BankFeedRuleCriteriaMatch.NotUsed, string.Empty));
			BankFeedRuleAccountEntity ruleAccount = new BankFeedRuleAccountEntity();
			bankFeedRuleEntity.BankFeedRuleAccounts.Add(ruleAccount);
			// Invoice and bill rules start with no allocation. All other types get one line of
			// 100, account name/code type, tax inclusive, with no tax code.
			if (RuleType != BankFeedRuleType.Invoices_QuotesAndOrders && RuleType != BankFeedRuleType.Bills_PurchasesAndOrders)
			{
				BankFeedRuleAllocationEntity allocation = new BankFeedRuleAllocationEntity
				{
					AllocationType = BankFeedRuleAllocationType.AccountName_AccountCode,
					AllocationValue = 100m,
					TaxCodeId = null,
					LineNumber = 1,
					TaxInclusive = true
				};
				bankFeedRuleEntity.BankFeedRuleAllocations.Add(allocation);
			}
			return bankFeedRuleEntity;
		}

		private string GetDefaultRuleEntityName()
		{
			// Returns an empty string when there is no statement line or it has no description, so
			// the name and the first condition are never null.
			if (CurrentBankStatementLine == null || CurrentBankStatementLine.DescriptionDisplay == null)
			{
				return string.Empty;
			}
			// Only Environment.NewLine sequences are removed. A description split over two lines,
			// "SHOP" and "REF 12", becomes "SHOPREF 12" with no space added.
			return CurrentBankStatementLine.DescriptionDisplay.Replace(Environment.NewLine, string.Empty);
		}

		public BankFeedRuleConditionEntity GetNewCondition(BankFeedRuleCriteriaField criteriaField, BankFeedRuleCriteriaMatch criteriaMatch, string defaultDescription)
		{
			return new BankFeedRuleConditionEntity
			{
				CriteriaField = (int)criteriaField,
				CriteriaMatch = (int)criteriaMatch,
				CriteriaValue = defaultDescription
			};
		}

		public AccountType GetDefaultAccountType()
		{
			// Spend maps to Expense, receive and invoice to Income. Bills or an unknown type give
			// Undefined, unlike DefaultNewAccountType, which falls back to Expense and throws when
			// the type is unknown.
			AccountType result = AccountType.Undefined;
			if (RuleType.HasValue)
			{
				switch (RuleType.Value)
				{
				case BankFeedRuleType.SpendMoney_Miscellaneous:
					return AccountType.Expense;
				case BankFeedRuleType.ReceiveMoney_Miscellaneous:
				case BankFeedRuleType.Invoices_QuotesAndOrders:
					return AccountType.Income;
				}
			}
			return result;
		}

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);
			IBankFeedsRuleContainer bankFeedsRuleContainer = container as IBankFeedsRuleContainer;
			// Nothing is placed in the container when the container is of another type or the
			// record can't be saved. In that case only the base processing runs.
			if (bankFeedsRuleContainer != null && DataRecord.CanPerformSave)
			{
				// The trimming below works on this clone, and the trimmed clone, not
				// DataRecord.BusinessObject, is what goes into the container.
				IBankFeedRule clonedData = (IBankFeedRule)((ICloneable)DataRecord.BusinessObject).Clone();
				bankFeedsRuleContainer.BankFeedRule = PrepareClonedDataToSave(clonedData, IsSummaryRule, RuleType);
				IUIValidatableLocal validatableRecord = DataRecord;
				if (validatableRecord != null)
				{
					// The record's local validation results are added to the shared results list
					// after the container is set.
					results.AddRange(validatableRecord.ValidationResultsLocal());
				}
			}
		}

		internal IBankFeedRule PrepareClonedDataToSave(IBankFeedRule clonedData, bool isSummaryRule, BankFeedRuleType? ruleType)
		{
			if (clonedData.ApplyToAllAccounts)
			{
				// A rule that applies to all accounts is saved with no account rows. Removal runs
				// from the end so the indexes stay valid.
				for (int index = clonedData.BankFeedRuleAccounts.Count - 1; index >= 0; index--)
				{
					clonedData.BankFeedRuleAccounts.RemoveAt(index);
				}
			}
			// Blank conditions are removed from the end, and the Count > 1 guard always leaves
			// one. With slots [is "SHOP", notUsed "", startsWith "", contains "", amount ""],
			// indexes 4 to 1 are removed and only "is SHOP" remains. If all five are blank, index
			// 0 survives because the count is 1 by then.
			for (int index = clonedData.BankFeedRuleConditions.Count - 1; index > -1; index--)
			{
				if (string.IsNullOrWhiteSpace(clonedData.BankFeedRuleConditions[index].CriteriaValue) && clonedData.BankFeedRuleConditions.Count > 1)
				{
					clonedData.BankFeedRuleConditions.RemoveAt(index);
				}
			}
			for (int index = clonedData.BankFeedRuleAllocations.Count - 1; index > -1; index--)
			{
				// Allocations with AccountId 0 have no account chosen. They are removed in the
				// same way, and at least one allocation is always kept.
				if (clonedData.BankFeedRuleAllocations[index].AccountId == 0 && clonedData.BankFeedRuleAllocations.Count > 1)
				{
					clonedData.BankFeedRuleAllocations.RemoveAt(index);
				}
			}
			// Summary rules other than invoice and bill rules lose their memo and card, and their
			// single kept allocation is reset to one 100 line with no tax code, whatever the user
			// entered.
			if (isSummaryRule && ruleType != BankFeedRuleType.Invoices_QuotesAndOrders && ruleType != BankFeedRuleType.Bills_PurchasesAndOrders)
			{
				if (!string.IsNullOrEmpty(clonedData.Memo))
				{
					clonedData.Memo = null;
				}
				clonedData.CardId = null;
				if (clonedData.BankFeedRuleAllocations.Count > 1)
				{
					// Stops at index 1 (index > 0), so the first allocation is the one kept.
					for (int index = clonedData.BankFeedRuleAllocations.Count - 1; index > 0; index--)
					{
						clonedData.BankFeedRuleAllocations.RemoveAt(index);
					}
				}
				IBankFeedRuleAllocation bankFeedRuleAllocation = clonedData.BankFeedRuleAllocations[0];
				bankFeedRuleAllocation.LineNumber = 1;
				bankFeedRuleAllocation.TaxCodeId = null;
				bankFeedRuleAllocation.AllocationType = BankFeedRuleAllocationType.AccountName_AccountCode;
				bankFeedRuleAllocation.AllocationValue = 100m;
			}
			// Allocations are renumbered from 1 after the removals. Three lines with the middle
			// one removed end up numbered 1 and 2.
			int lineNumber = 1;
			foreach (IBankFeedRuleAllocation allocation in clonedData.BankFeedRuleAllocations)
			{
				allocation.LineNumber = lineNumber++;
			}
			return clonedData;
		}

		public UIBankFeedStatementLine CurrentBankStatementLine
		{
			get
			{
				// Parameters are expected in the order statement line, default account, rule type,
				// and none is read unless at least three are present. A wrong-typed entry makes
				// the "as" cast give null, so the field stays empty and is read again on the next
				// call.
				if (_currentBankStatementLine == null && EntInfo.Parameters != null && EntInfo.Parameters.Count() >= 3)
				{
					_currentBankStatementLine = (EntInfo.Parameters[0] as UIBankFeedStatementLine);
				}
				return _currentBankStatementLine;
			}
		}

		public UIAccountLookup DefaultApplyToAccount
		{
			get
			{
				if (_defaultApplyToAccount == null && EntInfo.Parameters != null && EntInfo.Parameters.Count() >= 3)
				{
					_defaultApplyToAccount = (EntInfo.Parameters[1] as UIAccountLookup);
				}
				return _defaultApplyToAccount;
			}
		}

		public BankFeedRuleType? RuleType
		{
			get
			{
				if (!_ruleType.HasValue && EntInfo.Parameters != null && EntInfo.Parameters.Count() >= 3)
				{
					// The nullable cast unboxes an enum value. Any other object gives null, and
					// the rule type counts as unknown.
					_ruleType = (EntInfo.Parameters[2] as BankFeedRuleType?);
				}
				return _ruleType;
			}
		}

		public TaxCodeSearchType DefaultTaxCodeSearchType
		{
			get
			{
				// Only spend and receive rules have a tax code search type. Invoice and bill rules
				// get None.
				if (!RuleType.HasValue)
				{
					throw new HuxleyApplicationException(ExceptionCodes.BankFeedRuleTypeUnknown, "BankFeedRuleType is unknown.", Array.Empty<object>());
				}
				TaxCodeSearchType result = TaxCodeSearchType.None;
				switch (RuleType.Value)
				{
				case BankFeedRuleType.SpendMoney_Miscellaneous:
					result = TaxCodeSearchType.Expense;
					break;
				case BankFeedRuleType.ReceiveMoney_Miscellaneous:
					result = TaxCodeSearchType.Income;
					break;
				}
				return result;
			}
		}

		public AccountType DefaultNewAccountType
		{
			get
			{
				if (!RuleType.HasValue)
				{
					throw new HuxleyApplicationException(ExceptionCodes.BankFeedRuleTypeUnknown, "BankFeedRuleType is unknown.", Array.Empty<object>());
				}
				// Expense is the fallback, so bill rules get an expense account type here.
				AccountType result = AccountType.Expense;
				switch (RuleType.Value)
				{
				case BankFeedRuleType.SpendMoney_Miscellaneous:
					result = AccountType.Expense;
					break;
				case BankFeedRuleType.ReceiveMoney_Miscellaneous:
					result = AccountType.Income;
					break;
				case BankFeedRuleType.Invoices_QuotesAndOrders:
					result = AccountType.Income;
					break;
				}
				return result;
			}
		}

		public SubAccountType DefaultNewSubAccountType
		{
			get
			{
				if (!RuleType.HasValue)
				{
					throw new HuxleyApplicationException(ExceptionCodes.BankFeedRuleTypeUnknown, "BankFeedRuleType is unknown.", Array.Empty<object>());
				}
				// Follows the same mapping as DefaultNewAccountType: expense unless the rule is
				// receive or invoice.
				SubAccountType result = SubAccountType.Expense;
				switch (RuleType.Value)
				{
				case BankFeedRuleType.SpendMoney_Miscellaneous:
					result = SubAccountType.Expense;
					break;
				case BankFeedRuleType.ReceiveMoney_Miscellaneous:
					result = SubAccountType.Income;
					break;
				case BankFeedRuleType.Invoices_QuotesAndOrders:
					result = SubAccountType.Income;
					break;
				}
				return result;
			}
		}

		public bool UseCategoryTracking
		{
			get
			{
				// Category tracking counts as off when no company preferences are loaded.
				if (CompanyPreferences != null)
				{
					return CompanyPreferences.TrackCategories;
				}
				return false;
			}
		}

		public string FormCaption
		{
			get
			{
				if (!RuleType.HasValue)
				{
					throw new HuxleyApplicationException(ExceptionCodes.BankFeedRuleTypeUnknown, "BankFeedRuleType is unknown.", Array.Empty<object>());
				}
				// ruleTypeName stays null for any type not listed, which string.Format renders as empty.
				string ruleTypeName = null;
				switch (RuleType.Value)
				{
				case BankFeedRuleType.SpendMoney_Miscellaneous:
					ruleTypeName = Languages.Enum_BankFeedRuleType_SpendMoney;
					break;
				case BankFeedRuleType.ReceiveMoney_Miscellaneous:
					ruleTypeName = Languages.Enum_BankFeedRuleType_ReceiveMoney;
					break;
				case BankFeedRuleType.Invoices_QuotesAndOrders:
					ruleTypeName = Languages.Enum_BankFeedRuleType_Invoice;
					break;
				case BankFeedRuleType.Bills_PurchasesAndOrders:
					ruleTypeName = Languages.Enum_BankFeedRuleType_Bill;
					break;
				}
				// DataRecord.IsNew chooses the new or edit caption template, and the rule type
				// name fills its placeholder.
				return string.Format(DataRecord.IsNew ? Languages.BankFeedsTransactionRuleDetail_New_Caption : Languages.BankFeedsTransactionRuleDetail_Edit_Caption, ruleTypeName);
			}
		}

		public List<KeyValuePair<BankFeedRuleCriteriaMatch, string>> GetRuleCriteriaMatchStringList()
		{
			List<KeyValuePair<BankFeedRuleCriteriaMatch, string>> list = new List<KeyValuePair<BankFeedRuleCriteriaMatch, string>>();
			// Each string match option comes paired with its localised text for the current
			// ProductProfile, in the order the helper gives them.
			IEnumerable<BankFeedRuleCriteriaMatch> stringRuleCriteriaMatch = BankFeedRuleCriteriaMatchHelper.GetStringRuleCriteriaMatch();
			foreach (BankFeedRuleCriteriaMatch item in stringRuleCriteriaMatch)
			{
				list.Add(new KeyValuePair<BankFeedRuleCriteriaMatch, string>(item, item.GetLocalisedText(ProductProfile)));
			}
			return list;
		}

		public List<KeyValuePair<BankFeedRuleCriteriaMatch, string>> GetRuleCriteriaMatchNumericList()
		{
			List<KeyValuePair<BankFeedRuleCriteriaMatch, string>> list = new List<KeyValuePair<BankFeedRuleCriteriaMatch, string>>();
			// Same as the string list, but with the match options for numeric fields such as the
			// amount.
			IEnumerable<BankFeedRuleCriteriaMatch> numericRuleCriteriaMatch = BankFeedRuleCriteriaMatchHelper.GetNumericRuleCriteriaMatch();
			foreach (BankFeedRuleCriteriaMatch item in numericRuleCriteriaMatch)
			{
				list.Add(new KeyValuePair<BankFeedRuleCriteriaMatch, string>(item, item.GetLocalisedText(ProductProfile)));
			}
			return list;
		}

		public bool WarnTransNoJobAssigned
		{
			get
			{
				if (CompanyPreferences != null)
				{
					return CompanyPreferences.WarnTransactionNoJobAssigned;
				}
				return false;
			}
		}

		public bool IsSummaryRule
		{
			get
			{
				// Passes straight through to the record. SetContainerWithObjectsToProcess reads it
				// on save to decide whether to collapse the allocations.
				return DataRecord.IsSummaryRule;
			}
			set
			{
				DataRecord.IsSummaryRule = value;
			}
		}

		public CardSearchType CardListType
		{
			get
			{
				// A null rule type fails both comparisons and gives None, as do spend and receive
				// rules.
				if (RuleType == BankFeedRuleType.Bills_PurchasesAndOrders)
				{
					return CardSearchType.Supplier;
				}
				if (RuleType == BankFeedRuleType.Invoices_QuotesAndOrders)
				{
					return CardSearchType.Customer;
				}
				return CardSearchType.None;
			}
		}

		protected override IDeletingService GetDeletingService()
		{
			// Deletion uses a rule service created by the context.
			return Context.CreateService<IBankFeedRuleService>(false);
		}

		public string GetSelectCardText()
		{
			// The prompt follows the card type from CardListType. These prompts are fixed strings,
			// not entries from Languages.
			if (RuleType == BankFeedRuleType.Invoices_QuotesAndOrders)
			{
				return "...then look for open invoices for this customer:";
			}
			if (RuleType == BankFeedRuleType.Bills_PurchasesAndOrders)
			{
				return "...then look for open bills for this supplier:";
			}
			return "Select card:";
		}
	}
}
