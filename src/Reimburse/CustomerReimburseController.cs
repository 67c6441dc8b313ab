/*
 * Lists the expense lines to reimburse for the card whose id is in EntInfo, and lets the user set
 * a reimburse amount for each line. IsReimbursed decides whether the open lines or the lines
 * already reimbursed are shown. OnAfterInitializedController loads the card, GetDataObjectList
 * fetches the summaries from the presentation service, and MarkupExpenses fills ReimburseAmount on
 * ticked rows from a UIMarkup. On save only ticked rows reach SaveChangesPerformSave, which sends
 * each one to the event service for its domain type. A successful save reloads the list.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Common.Utilities.Exceptions;
using VALNEVIK.Huxley.Common.Utilities.Utilities;
using VALNEVIK.Huxley.Log;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Base;
using VALNEVIK.Huxley.UI.Model.Common;
using VALNEVIK.Huxley.UI.Model.Constants;
using VALNEVIK.Huxley.UI.Model.Constants.Reimburse;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Model.Search;
using VALNEVIK.Huxley.Utilities;
using UIJobReimburseSummary = VALNEVIK.Huxley.UI.Model.Facades.Reimburse.UIJobReimburseSummary;
using CashPayment = VALNEVIK.Huxley.API.Entities.ICashPaymentEvent;
using Purchase = VALNEVIK.Huxley.API.Entities.IPurchaseEvent;
using Payment = VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePaymentEvent;
using VALNEVIK.Huxley.API.Entities;
#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Reimburse
{
    public class CustomerReimburseController : BaseControllerBusinessObject<IPresentationService, ICustomerReimburseSummary, UICustomerReimburseSummary>
    {
        /// <summary>
        /// Chooses which list GetDataObjectList requests: false for lines still to reimburse, true
        /// for lines already reimbursed; a change takes effect on the next load.
        /// </summary>
        private bool _isReimbursed;

        /// <summary>
        /// Gets or sets a value indicating whether the entered expenses are not yet reimbursed or already reimbursed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if expenses ar already reimbursed; otherwise, <c>false</c>.
        /// </value>
        public bool IsReimbursed
        {
            get { return _isReimbursed; }
            set { _isReimbursed = value; }
        }

        private ICard _card;

        /// <summary>
        /// Gets or sets the card.
        /// </summary>
        /// <value>
        /// The card.
        /// </value>
        public ICard Card
        {
            get { return _card; }
            set { _card = value; }
        }

        /// <summary>
        /// Each service is created through Context the first time its property is read and is then
        /// reused for the life of the controller.
        /// </summary>
        private IIntCashPaymentEventService _cashPaymentEventService;
        private IIntPurchaseEventService _purchaseEventService;
        private IIntEmployeePaymentEventService _employeePaymentEventService;

        private IIntCashPaymentEventService CashPaymentEventService
        {
            get { return _cashPaymentEventService ?? (_cashPaymentEventService = Context.CreateService<IIntCashPaymentEventService>()); }
        }

        private IIntPurchaseEventService PurchaseEventService
        {
            get { return _purchaseEventService ?? (_purchaseEventService = Context.CreateService<IIntPurchaseEventService>()); }
        }

        private IIntEmployeePaymentEventService EmployeePaymentEventService
        {
            get { return _employeePaymentEventService ?? (_employeePaymentEventService = Context.CreateService<IIntEmployeePaymentEventService>()); }
        }

        public bool ChangeableTransactions
        {
            // True when no company preferences are loaded, so transactions count as changeable by
            // default.
            get { return CompanyPreferences == null || CompanyPreferences.ChangeableTransactions; }
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // Without an id no card is looked up and Card stays unset; the cast to int? only tests
            // whether an id is present.
            if ((int?)EntInfo.Id == null) return;

            _card = Context.CreateService<IIntCardService>().GetItemById((int)EntInfo.Id);
        }

        protected override IEnumerable<ICustomerReimburseSummary> GetDataObjectList()
        {
            // Casts EntInfo.Id to int, so loading the list expects an id to be present; the flag
            // picks open lines or reimbursed lines.
            return ObjectService.GetCustomerReimburseSummary((int)EntInfo.Id, _isReimbursed);            
        }

        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {            
            // Only rows the user has ticked are saved; objects of any other type are dropped here.
            return uiObjectsToSave.OfType<UICustomerReimburseSummary>().Where(jrs => jrs.Checked).Cast<IUIObject>();
        }

        protected override object SaveChangesPerformSave(object objectToSave)
        {
            // Objects that are not reimburse summaries are ignored; the method returns null
            // whether or not a reimbursement was made.
            var uiCustomerReimburse = objectToSave as ICustomerReimburseSummary;
            if (uiCustomerReimburse == null)
            {
                return null;
            }

            ReimburseExpenses(uiCustomerReimburse);

            return null;
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Reloads the list so that the lines just reimbursed leave the open list.
            ResetData();
        }

        /// <summary>
        /// Routes a line to the service for its source event by comparing DomainType exactly with
        /// the three event interfaces; any other type does nothing. Employee payments also pass the
        /// job id.
        /// </summary>
        private void ReimburseExpenses(ICustomerReimburseSummary busObj)
        {
            if (busObj.DomainType == typeof(CashPayment))
            {
                CashPaymentEventService.ReimburseExpenses(busObj.EventId, busObj.LineId);
            }

            if (busObj.DomainType == typeof(Purchase))
            {
                PurchaseEventService.ReimburseExpenses(busObj.EventId, busObj.LineId);
            }

            if (busObj.DomainType == typeof(Payment))
            {
                EmployeePaymentEventService.ReimburseExpenses(busObj.EventId, busObj.LineId, busObj.JobId);
            }
        }

        public void MarkupExpenses(UIMarkup markup)
        {
            // The double results are converted to decimal, which gives the default increment 0.01
            // and the default price ending 0.001.
            decimal decPow2 = (decimal)System.Math.Pow(.1, 2);
            decimal decPow3 = (decimal)System.Math.Pow(.1, 3);

            if (markup == null)
                return;

            // MarkupType.All ticks every row first, so every row is marked up; otherwise only rows
            // that are already ticked change.
            if (markup.MarkupType == Model.Facades.Reimburse.MarkupType.All)
                DataList.ForEach(e => e.Checked = true);

            decimal increment = decPow2;
            decimal endIn = decPow3;

            //Set the appropriate values for increment and endIn
            switch ((RoundingMethod)markup.RoundingMethod)
            {
                case RoundingMethod.RoundTo:
                    increment = decPow2;
                    break;
                case RoundingMethod.MultipleOf:
                    increment = markup.PriceMultipleOf != 0 ? markup.PriceMultipleOf : decPow2;
                    break;
                case RoundingMethod.EndIn:
                    endIn = markup.PriceEndIn != 0 ? markup.PriceEndIn : decPow3;
                    // The step is the power of ten just above the ending. For PriceEndIn 0.95,
                    // Log10 is about -0.02; adding one and truncating gives 0, so increment is 1.
                    // For an ending of 5 the increment is 10.
                    increment = (decimal)System.Math.Pow(10, (int)(System.Math.Log10((double)endIn) + 1));
                    break;
            }

            //Select the checked items and calculate the amount
            foreach (var reimburse in DataList.Where(e => e.Checked))
            {
                decimal amount = 0;

                if (markup.CalculationMethod == CalculationMethod.Amount)
                    amount = (reimburse.Cost ?? 0) + markup.Amount;

                if (markup.CalculationMethod == CalculationMethod.Percent)
                    amount = (reimburse.Cost ?? 0) * (1 + markup.Percent / 100);

                // Truncating the quotient gives the multiple of increment between zero and amount:
                // 12.37 with a step of 0.05 gives 12.35.
                decimal rounded = increment * decimal.Truncate(amount / increment);

                if (markup.RoundingMethod == (int)RoundingMethod.EndIn)
                {
                    // Moves to a price with the wanted ending that is not above amount. For 12.40
                    // with ending 0.95 and step 1, truncation gives 12 and adding the ending gives
                    // 12.95. That exceeds 12.40, so one step is taken back to 11.95.
                    rounded += endIn;

                    if (rounded > amount)
                        rounded -= increment;
                }

                decimal add = 0;

                // Down keeps the value below amount and Up adds one increment to it. Normal adds
                // one increment only when amount is at least half a step past it. Continuing the
                // 12.40 example, Down and Normal give 11.95 and Up gives 12.95. An unmatched
                // direction leaves add at zero.
                switch (markup.RoundingDirection)
                {
                    case RoundingDirection.Down:
                        add = rounded;
                        break;
                    case RoundingDirection.Normal:
                        add = rounded + System.Math.Round((amount - rounded) / increment, MidpointRounding.AwayFromZero) * increment;
                        break;
                    case RoundingDirection.Up:
                        add = rounded + increment;
                        break;
                }

                // The result is rounded to cents with midpoints away from zero; a negative result
                // falls back to the unmarked cost.
                amount = System.Math.Round(add, 2, MidpointRounding.AwayFromZero);

                reimburse.ReimburseAmount = amount < 0m ? reimburse.Cost : amount;
            }
        }
    }
}
