/*
 * Holds a card's name, identifier, credit-hold flag, balance, overdue amount, average days to pay
 * and SupplierAbn, plus a DrillDownAction callback, with no logic beyond storing them.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System;
	using VALNEVIK.Huxley.UI.Utilities;

	public class CardInfoBannerDetail
	{
		public string CardName
		{
			get;
			set;
		}

		public string CardIdentifier
		{
			get;
			set;
		}

		public bool IsCreditOnHold
		{
			get;
			set;
		}

		public decimal Balance
		{
			get;
			set;
		}

		public decimal Overdue
		{
			get;
			set;
		}

		public int AverageDaysToPay
		{
			get;
			set;
		}

		public string SupplierAbn
		{
			get;
			set;
		}

		public bool AreMonetaryPanelsVisible
		{
			get;
			set;
		}

		public Action DrillDownAction
		{
			get;
			set;
		}

		/// <summary>
		/// Has the same effect as setting AreMonetaryPanelsVisible directly.
		/// </summary>
		public void SetMonetaryPanelsVisibility(bool isVisible)
		{
			AreMonetaryPanelsVisible = isVisible;
		}
	}
}
