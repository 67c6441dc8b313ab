/*
 * Holds the print and e-mail choices for a batch of sales and turns them into the filter that asks
 * for the sales. A kind of document is chosen directly or follows from the sale layout, and the
 * suffix of the kind's enum name decides whether it is an invoice, a label or a packing slip. That
 * decides which of the three chosen forms goes into the filter. UpdateFilter copies one instance's
 * choices into another through the setters, so bound views are told of each change.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>The sales to print: the kind of document, label or packing slip, their period, the forms and copies.</summary>
    public class UIPrintInvoicesFilter : UIObject<IInvoiceSummaryFilter>
    {
        /// <summary>
        /// Shared by both exclusion lists; the basic product's list copies it into a new list each
        /// time, so adding the order kinds never changes this array.
        /// </summary>
        private static readonly SalesTypesDetailed[] ShippingDocuments =
        {
            SalesTypesDetailed.ItemLabel, SalesTypesDetailed.OrderLabel, SalesTypesDetailed.CashSaleLabel, SalesTypesDetailed.QuoteLabel,
            SalesTypesDetailed.InvoicePackingSlip, SalesTypesDetailed.InvoiceOrderPackingSlip, SalesTypesDetailed.CashSalePackingSlip,
            SalesTypesDetailed.Pick, SalesTypesDetailed.Pack
        };

        /// <summary>The invoices of each layout of sales.</summary>
        private static readonly Dictionary<SaleType, SalesTypesDetailed> InvoiceKinds = new Dictionary<SaleType, SalesTypesDetailed>
        {
            { SaleType.ProductSales, SalesTypesDetailed.ProductInvoice }, { SaleType.ServiceSales, SalesTypesDetailed.ServiceInvoice }, { SaleType.TimeBilling, SalesTypesDetailed.TimeBillingInvoice },
        };

        private SalesTypesDetailed _salesTypesDetailed;
        private SaleType _saleType;
        /// <summary>
        /// Set by any write to SalesTypesDetailed, including the one SaleType makes; until then
        /// SaleType may always pick the invoice kind.
        /// </summary>
        private bool _kindSet;
        /// <summary>
        /// Defaults to the month up to today, read when the filter is built.
        /// </summary>
        private DateTime _fromDate = DateTime.Today.AddMonths(-1);
        private DateTime _toDate = DateTime.Today;
        private UIFormTemplateDefinition _selectedTemplateDefinition;
        private UIFormTemplateDefinition _selectedLabelTemplateDefinition;
        private UIFormTemplateDefinition _selectedPackingSlipTemplateDefinition;
        private int _printNCopiesOfEachLabel;
        private int _printNCopiesOfEachPackingSlip;

        /// <summary>
        /// The base gets a filter object of its own, but ConvertToDTO builds a new one from the
        /// properties rather than returning it.
        /// </summary>
        public UIPrintInvoicesFilter() : base(new InvoiceSummaryFilter())
        {
        }

        public SalesTypesDetailed SalesTypesDetailed
        {
            get => _salesTypesDetailed;
            // Marking the kind as set lets SaleType tell a kind chosen for printing from none
            // chosen at all.
            set { _salesTypesDetailed = value; _kindSet = true; OnPropertyChanged(nameof(SalesTypesDetailed)); }
        }

        /// <summary>
        /// Decided by the member's name, so ItemLabel gives Label, CashSalePackingSlip gives
        /// PackingSlip, and Pick, Pack and Order fall through to Invoice; renaming a member changes
        /// its type.
        /// </summary>
        public InvoiceType InvoiceType => SalesTypesDetailed.ToString().EndsWith("Label") ? InvoiceType.Label
            : SalesTypesDetailed.ToString().EndsWith("PackingSlip") ? InvoiceType.PackingSlip : InvoiceType.Invoice;

        /// <summary>
        /// The layout of the sales e-mailed; choosing one e-mails the invoices of that layout (the kind its forms are chosen for),
        /// where the filter has no kind yet or one to e-mail: a kind to print (the print tab's) is kept.
        /// </summary>
        public SaleType SaleType
        {
            get => _saleType;
            set
            {
                _saleType = value;
                // For example, with ServiceInvoice set, choosing ProductSales moves the kind to
                // ProductInvoice; with ItemLabel set, the label stays. A layout missing from
                // InvoiceKinds changes only _saleType.
                if (InvoiceKinds.TryGetValue(value, out var kind) && (!_kindSet || InvoiceKinds.ContainsValue(SalesTypesDetailed)))
                {
                    SalesTypesDetailed = kind;
                }
            }
        }

        /// <summary>The kind chosen, as a number for the view's choice list.</summary>
        public int PropertyValue { get; set; }

        /// <summary>While set, the filter asks only for the kind last printed, not for sales.</summary>
        public bool IsSaleTypeBlank { get; set; }

        public DateTime FromDate
        {
            get => _fromDate;
            set { _fromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime ToDate
        {
            get => _toDate;
            set { _toDate = value; OnPropertyChanged(nameof(ToDate)); }
        }

        public UIFormTemplateDefinition SelectedTemplateDefinition
        {
            get => _selectedTemplateDefinition;
            set { _selectedTemplateDefinition = value; OnPropertyChanged(nameof(SelectedTemplateDefinition)); }
        }

        public UIFormTemplateDefinition SelectedLabelTemplateDefinition
        {
            get => _selectedLabelTemplateDefinition;
            set { _selectedLabelTemplateDefinition = value; OnPropertyChanged(nameof(SelectedLabelTemplateDefinition)); }
        }

        public UIFormTemplateDefinition SelectedPackingSlipTemplateDefinition
        {
            get => _selectedPackingSlipTemplateDefinition;
            set { _selectedPackingSlipTemplateDefinition = value; OnPropertyChanged(nameof(SelectedPackingSlipTemplateDefinition)); }
        }

        public int PrintNCopiesOfEachLabel
        {
            get => _printNCopiesOfEachLabel;
            set { _printNCopiesOfEachLabel = value; OnPropertyChanged(nameof(PrintNCopiesOfEachLabel)); }
        }

        public int PrintNCopiesOfEachPackingSlip
        {
            get => _printNCopiesOfEachPackingSlip;
            set { _printNCopiesOfEachPackingSlip = value; OnPropertyChanged(nameof(PrintNCopiesOfEachPackingSlip)); }
        }

        /// <summary>Kinds a product without item shipping (labels, packing slips, picks and packs) does not print.</summary>
        public IEnumerable<SalesTypesDetailed> BaseAccountProductSalesTypeExclusionList => ShippingDocuments;

        /// <summary>Kinds a product without orders or item shipping does not print.</summary>
        public IEnumerable<SalesTypesDetailed> BaseBasicProductSalesTypeExclusionList =>
            new List<SalesTypesDetailed>(ShippingDocuments) { SalesTypesDetailed.Order, SalesTypesDetailed.BackOrder };

        /// <summary>
        /// SaleType, PropertyValue and IsSaleTypeBlank are not copied; copying the kind marks it as
        /// set here too.
        /// </summary>
        public void UpdateFilter(UIPrintInvoicesFilter filter)
        {
            SalesTypesDetailed = filter.SalesTypesDetailed;
            FromDate = filter.FromDate;
            ToDate = filter.ToDate;
            SelectedTemplateDefinition = filter.SelectedTemplateDefinition;
            SelectedLabelTemplateDefinition = filter.SelectedLabelTemplateDefinition;
            SelectedPackingSlipTemplateDefinition = filter.SelectedPackingSlipTemplateDefinition;
            PrintNCopiesOfEachLabel = filter.PrintNCopiesOfEachLabel;
            PrintNCopiesOfEachPackingSlip = filter.PrintNCopiesOfEachPackingSlip;
        }

        public IInvoiceSummaryFilter ConvertToDTO()
        {
            // Only the form matching the kind's type is sent; when none is chosen, the template
            // name is null.
            var form = InvoiceType == InvoiceType.Label ? SelectedLabelTemplateDefinition
                : InvoiceType == InvoiceType.PackingSlip ? SelectedPackingSlipTemplateDefinition : SelectedTemplateDefinition;
            // A new filter is returned each call, so later edits to this object do not reach a
            // filter already handed out.
            return new InvoiceSummaryFilter
            {
                SalesTypesDetailed = IsSaleTypeBlank ? (SalesTypesDetailed?)null : SalesTypesDetailed,
                FromDate = FromDate,
                ToDate = ToDate,
                FormTemplateName = form?.FormTemplateName
            };
        }
    }
}
