/*
 * Collects the choices for printing purchases: the purchase type, the form template and the number
 * of copies. These are kept in fields, not in the wrapped filter. ConvertToDtO builds a new
 * PurchaseSummaryFilter from them to pass on. ValidationResultsLocal reports a missing form and a
 * copy count below one.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>The purchase orders asked for, the form to print them on and the copies of each.</summary>
    public class UIPrintPurchasesFilter : UIObject<IPurchaseSummaryFilter>
    {
        private PurchaseType _purchaseType;
        private UIFormTemplateDefinition _selectedFormforCheque;
        /// <summary>
        /// Starts at 1, so a new filter passes the copies check.
        /// </summary>
        private int _printNCopiesOfEach = 1;

        /// <summary>
        /// The wrapped filter only gives the base an object; none of the properties below write to
        /// it.
        /// </summary>
        public UIPrintPurchasesFilter() : base(new PurchaseSummaryFilter())
        {
        }

        public PurchaseType PurchaseType
        {
            get => _purchaseType;
            set { _purchaseType = value; OnPropertyChanged(nameof(PurchaseType)); }
        }

        public UIFormTemplateDefinition SelectedFormforCheque
        {
            get => _selectedFormforCheque;
            set { _selectedFormforCheque = value; OnPropertyChanged(nameof(SelectedFormforCheque)); }
        }

        public int PrintNCopiesOfEach
        {
            get => _printNCopiesOfEach;
            set { _printNCopiesOfEach = value; OnPropertyChanged(nameof(PrintNCopiesOfEach)); }
        }

        /// <summary>While set, the filter asks only for the kind last used, not for orders.</summary>
        public bool IsBlankType { get; set; }

        /// <summary>Takes the other filter's values and answers itself.</summary>
        public UIPrintPurchasesFilter Clone(UIPrintPurchasesFilter filter)
        {
            // Changes this filter in place and returns it rather than a new object.
            UpdateFilter(filter);
            return this;
        }

        public void UpdateFilter(UIPrintPurchasesFilter filter)
        {
            // IsBlankType is not copied, so it keeps this filter's own value.
            PurchaseType = filter.PurchaseType;
            SelectedFormforCheque = filter.SelectedFormforCheque;
            PrintNCopiesOfEach = filter.PrintNCopiesOfEach;
        }

        public IPurchaseSummaryFilter ConvertToDtO()
        {
            // With IsBlankType set, PurchaseType is null; with no form chosen, FormTemplateName is
            // null. Two copies with a form gives NoOfCopies 2 and that form's template name.
            return new PurchaseSummaryFilter
            {
                PurchaseType = IsBlankType ? (PurchaseType?)null : PurchaseType,
                FormTemplateName = SelectedFormforCheque?.FormTemplateName,
                NoOfCopies = PrintNCopiesOfEach
            };
        }

        /// <summary>
        /// The checks are independent, so a filter with no form and zero copies yields two errors.
        /// </summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            if (SelectedFormforCheque == null)
            {
                yield return new UIValidationResult(this, nameof(SelectedFormforCheque), Severity.Error, "Choose a form to print the purchase orders on.");
            }
            if (PrintNCopiesOfEach < 1)
            {
                yield return new UIValidationResult(this, nameof(PrintNCopiesOfEach), Severity.Error, "Print at least one copy of each.");
            }
        }
    }
}
