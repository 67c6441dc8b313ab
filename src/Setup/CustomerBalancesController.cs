/*
 * Provides a customer's open sales (invoices, returns and orders) for balance entry, along with
 * totals and a summary list of customers. GetDataObjectList reads the customer balances container,
 * keeps its linked account balance and returns the merged sales ordered by date. CardId narrows
 * the detail rows and the detail total to one customer. Resetting data raises needResetTotalSales,
 * and the total properties recompute into the shared totalSales field while it is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.ServiceModel.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lookups;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Controllers;

namespace VALNEVIK.Huxley.UI.Controllers.Setup {
	public class CustomerBalancesController:VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerBusinessObject<VALNEVIK.Huxley.Presentation.API.IPresentationSalesService, VALNEVIK.Huxley.Presentation.API.PresentationEntities.ISaleRegisterSummary, VALNEVIK.Huxley.UI.Model.Facades.Events.UISaleRegister> {
        protected override void OnAfterInitializedController() {
			// Transactions count as unchangeable when the company preference does not allow
			// changing them.
			_transactionCantBeChanged = !CompanyPreferences.ChangeableTransactions;
		}

		public object GetDetail()
		{
			// Null comes back when no card is chosen. Otherwise it returns a list of the rows for
			// that card.
			if(this.CardId.HasValue)
				return DataList.Where(x => x.CardId == this.CardId).ToList();
			else
				return null;
		}

		public object GetSummary()
		{
			var list = this.Context.CreateService<IPresentationLookupService>().GetAllCustomerLookups();
			// Every customer lookup is wrapped in a binding list of UICardBalance rows bound to
			// this context.
			return new UIObjectBindingList<UICardBalance, ICardLookup>(list, this.Context);
		}

		/// <summary>
		/// Returns the base context when it is a BalancesCustomerContext. Otherwise it wraps the
		/// base context in a new one on every read.
		/// </summary>
		public VALNEVIK.Huxley.UI.Model.Context.BalancesCustomerContext Context  {
			get{
					if(base.Context is VALNEVIK.Huxley.UI.Model.Context.BalancesCustomerContext)
						return base.Context as VALNEVIK.Huxley.UI.Model.Context.BalancesCustomerContext;
					else
						return new VALNEVIK.Huxley.UI.Model.Context.BalancesCustomerContext(base.Context );			
				}
		}
		
		#region Implementation of abstract members
		
		protected override IEnumerable<ISaleRegisterSummary> GetDataObjectList() {
			IBalancesCustomerContainer container = this.Context.GetBalancesCustomerContainer();
			if (container == null) {
				// A missing container throws a HuxleyUIException rather than returning an empty
				// list.
				throw  new HuxleyUIException(UIExceptionCode.BalancesCustomerContainerIsNull);
			}
			// This side effect sets LinkedAccountBalance, so that property holds its value only
			// after a load.
			this._linkedAccountBalance = container.LinkedAccountBalance;
			// Union removes items that compare equal. The merged rows are then ordered by
			// DateOccurred.
			return container.OpenInvoices.Union(container.Returns).Union(container.Orders).OrderBy(x => x.DateOccurred);
		}

		#endregion
		
		private bool _transactionCantBeChanged = true;

		/// <summary>
		/// Gets a value whether you are allowed to change transactions
		/// </summary>
		public bool TransactionsCantBeChanged
		{
			get { return _transactionCantBeChanged; }
		}
		
		private bool needResetTotalSales = true;
		protected override void OnResetData(bool repopulateOnly) {
			base.OnResetData(repopulateOnly);
			// Raising the flag makes the total properties compute from the reloaded rows.
			needResetTotalSales = true;
		}
		
		private decimal totalSales;
		
		public decimal TotalDetailBalance
		{
			get {
				if (needResetTotalSales)
				{
					if (this.CardId.HasValue) 
					{
						// Only SaleInvoice rows for the selected card count. Returns and orders
						// are excluded from the sum of BalanceDue.
						totalSales = DataList.Where(x=>x.CardId == this.CardId
							                        && x.Type == SaleRegisterType.SaleInvoice).Sum(x => x.BalanceDue);
						return totalSales; 
					}
					else return decimal.Zero;
				}
				// Zero is returned both when the flag is clear and when no card is selected.
				return decimal.Zero;
			}
		}
		
		public decimal TotalSalesBalance
		{
			get {
				if (needResetTotalSales) { 
					// Sums BalanceDue over SaleInvoice rows of every card. The result is written
					// to the same totalSales field that TotalDetailBalance uses.
					totalSales = DataList.Where(x=>
		                         	x.Type == SaleRegisterType.SaleInvoice
									).Sum(x => x.BalanceDue); 
				}
				return totalSales;
			}
		}

        private decimal _linkedAccountBalance;

        public virtual decimal LinkedAccountBalance
        {
            get { return _linkedAccountBalance; }
        }

		private int? _cardId = null;
		public int? CardId {
			set {
				// Assigning an unchanged value does nothing. A change does not reload data or
				// raise the totals flag.
				if (_cardId != value) {
					_cardId = value;
				}
			}
			get {
				return _cardId;
			}
		}

		private bool _isSummary = false;
		public bool IsSummary {
			set {
				if (_isSummary != value) { 
					_isSummary = value;
				}
			}
			get {
				return _isSummary;
			}
		}
    
	}
	
	/// <summary>
	/// A plain carrier of one customer's summary values. Its setters are internal, so only this
	/// assembly can fill it.
	/// </summary>
	public class CustomerSummaryView
	{
		public string CustomerName { get; internal set; }
		
		public int CustomerId { get; internal set; }
		
		public string CardId { get; internal set; }
		
		public decimal BalanceDue { get; internal set; }
	}
}
