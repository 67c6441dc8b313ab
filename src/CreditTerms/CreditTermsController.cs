/*
 * Exposes the credit terms passed as the controller's first parameter and reads the discount date,
 * due date, discount amount and monthly finance charge from whichever of the sale or purchase
 * terms interfaces that object implements. A snapshot of the terms is taken once the controller is
 * initialized, and UndoChanges rolls the terms back to it, so edits made in between can be
 * discarded.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Attributes;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.CreditTerms
{
    /// <summary>                                             
    /// Controller for the credit terms of a sale or purchase.
    /// </summary>
    public class CreditTermsController : BaseController
    {
        /// <summary>
        /// Re-read from the first entry parameter on every access; null when that parameter does
        /// not implement IUICreditTerms, which also makes SaleTerms and PurchaseTerms null.
        /// </summary>
        public IUICreditTerms CreditTerms { get { return EntInfo.Parameters[0] as IUICreditTerms; } }
        public IUISaleTerms SaleTerms { get { return CreditTerms as IUISaleTerms; } } 
        public IUIPurchaseTerms PurchaseTerms { get { return CreditTerms as IUIPurchaseTerms; } } 
        
        protected override void OnAfterInitializedController()
        {
            // Runs after initialization so the snapshot holds the terms as they were when the
            // controller opened; UndoChanges reverts to whatever this captured.
            CreditTerms.CreditTerms.TakeSnapShot();
        }

        public void UndoChanges()
        {
            CreditTerms.CreditTerms.RevertSnapShot();
        }

        public bool IsInEditTemplateMode
        {
            get
            {
                // The concrete type of the parameter decides which edit-template flag is read; a
                // sale-side object matching none of the three sale types falls through to the
                // purchase checks and, failing those, yields false.
                if (SaleTerms != null)
                {
                    if (EntInfo.Parameters[0] is UISaleEventPayment)
                        return ((UISaleEventPayment)EntInfo.Parameters[0]).IsInEditTemplateMode;
                    if (EntInfo.Parameters[0] is UISaleOrderPayment)
                        return ((UISaleOrderPayment)EntInfo.Parameters[0]).IsInEditTemplateMode;
                    if (EntInfo.Parameters[0] is UISaleQuote)
                        return ((UISaleQuote)EntInfo.Parameters[0]).IsInEditTemplateMode;
                }

                if (PurchaseTerms != null)
                {
                    if (EntInfo.Parameters[0] is UIPurchaseEventPayment)
                        return ((UIPurchaseEventPayment)EntInfo.Parameters[0]).IsInEditTemplateMode;
                    if (EntInfo.Parameters[0] is UIPurchaseOrderPayment)
                        return ((UIPurchaseOrderPayment)EntInfo.Parameters[0]).IsInEditTemplateMode;
                    if (EntInfo.Parameters[0] is UIPurchaseQuote)
                        return ((UIPurchaseQuote)EntInfo.Parameters[0]).IsInEditTemplateMode;
                }
                return false;
            }
        }

        /// <summary>
        /// The date by which early payment earns the discount; the client's current date is
        /// returned when the terms are neither sale nor purchase terms.
        /// </summary>
        public DateTime EarlyDueDate
        {
            get // User declares early payment on or before...
            {
                if (SaleTerms != null) return SaleTerms.DiscountDate;
                if (PurchaseTerms != null) return PurchaseTerms.DiscountDate;
                return DateUtility.TodayForClient(); // shouldnt happen!
            }
        }

        public DateTime LateDueDate  // Invoice is due...
        {
            get
            {
                if (SaleTerms != null) return SaleTerms.DueDate;
                if (PurchaseTerms != null) return PurchaseTerms.DueDate;
                return DateUtility.TodayForClient(); // shouldnt happen!
            }
        }

        /// <summary>
        /// The mapping attribute names DiscountAmount, whose Value this property returns as a plain
        /// decimal.
        /// </summary>
        [MultiCurrencyAmountMapping("DiscountAmount")]
        public decimal Discount { get { return DiscountAmount.Value; } }

        public IUIAmount DiscountAmount
        {
            get
            {
                // Null when the parameter is neither kind of terms; when both interfaces are
                // implemented, the sale terms amount wins.
                if (SaleTerms == null && PurchaseTerms== null) return null;
                return SaleTerms == null ? PurchaseTerms.DiscountAmount : SaleTerms.DiscountAmount;
            }
        }

        public decimal MonthlyCharge
        {
            get
            {
                if (SaleTerms != null) return SaleTerms.MonthFinanceCharge;
                if (PurchaseTerms != null) return PurchaseTerms.MonthFinanceCharge;
                // A zero charge is returned when the parameter is neither sale nor purchase terms.
                return 0;
            }
        }

    }
}
