/*
 * Builds the localised option lists for an employee's payment details: pay method, number of
 * allocation accounts and allocation type. Each list pairs an enum value with its text from
 * GetLocalisedText for the current ProductProfile. The order is fixed in code rather than taken
 * from the enum.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System.Collections.Generic;
	using VALNEVIK.Huxley.API.Configuration;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;
	using VALNEVIK.Huxley.UI.Utilities;

	public class CardPaymentDetailsEmployeeController : BaseControllerEntity<ICardService, ICard, IEmployee, UIEmployeeList, UIEmployee>
	{
		public List<KeyValuePair<PayMethod, string>>
			GetLocalisedPaymentMethodList()
		{
			var list = new List<KeyValuePair<PayMethod, string>>();
			// Only these three pay methods are offered, in the order cheque, debit transfer, cash.
			var pmCheque = PayMethod.Cheque;
			var pmDebit = PayMethod.DebitTransfer;
			var pmCash = PayMethod.Cash;
			list.Add(new KeyValuePair<PayMethod, string>(pmCheque, pmCheque.GetLocalisedText(ProductProfile)));
			list.Add(new KeyValuePair<PayMethod, string>(pmDebit, pmDebit.GetLocalisedText(ProductProfile)));
			list.Add(new KeyValuePair<PayMethod, string>(pmCash, pmCash.GetLocalisedText(ProductProfile)));

			return list;
		}

		public List<KeyValuePair<NumberOfAllocationAccounts, string>>
			GetLocalisedNumberOfAllocationAccountsList()
		{
			var list = new List<KeyValuePair<NumberOfAllocationAccounts, string>>();
			var aaPercentage = NumberOfAllocationAccounts.Percentage;
			// Percentage always comes first. One and Many are added only when the product is not
			// Payroll, so Payroll gets a one-item list.
			list.Add(new KeyValuePair<NumberOfAllocationAccounts, string>(aaPercentage, aaPercentage.GetLocalisedText(ProductProfile)));
			if (ProductCode != ProductCode.Payroll)
			{
				var aaOne = NumberOfAllocationAccounts.One;
				var aaMany = NumberOfAllocationAccounts.Many;
				list.Add(new KeyValuePair<NumberOfAllocationAccounts, string>(aaOne, aaOne.GetLocalisedText(ProductProfile)));
				list.Add(new KeyValuePair<NumberOfAllocationAccounts, string>(aaMany, aaMany.GetLocalisedText(ProductProfile)));
			}

			return list;
		}

		public List<KeyValuePair<AllocationType, string>> GetLocalisedAllocationTypeList()
		{
			var list = new List<KeyValuePair<AllocationType, string>>();
			// Amount comes before Formula, and no other allocation types are listed.
			var esAmount = AllocationType.Amount;
			var esFormula = AllocationType.Formula;
			list.Add(new KeyValuePair<AllocationType, string>(esAmount, esAmount.GetLocalisedText(ProductProfile)));
			list.Add(new KeyValuePair<AllocationType, string>(esFormula, esFormula.GetLocalisedText(ProductProfile)));

			return list;
		}
	}
}
