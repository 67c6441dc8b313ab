/*
 * Drives the screen for linking an in-tray document to an existing purchase. After initialization
 * it takes the document from the first command parameter, copies its image and, when OCR data
 * exists, fills InvoiceDetails with display text derived from that data. Purchase events are
 * loaded through the context with the supplier and status options from Filter and ordered by date,
 * and IsDataLoaded toggles around each load to raise OnFilterChanged. LinkDocument builds the link
 * record, sends it through the context and raises an in-tray notification on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public class LinkExistingBillController : BaseControllerBusinessObject<IPresentationPurchasesService,
        IPurchaseEventProjection,
        UIInTrayPurchaseSummary>
    {
        /// <summary>
        /// True if there is any ocr data available to pre-populate data.
        /// </summary>
        private bool? _isOcrData;

        public UIDocument InTrayDocument { get; set; }

        public InvoiceDetails InvoiceDetails { get; set; }

        /// <summary>
        /// Computed once from InTrayDocument on first read and then cached, so a later change of
        /// InTrayDocument is not reflected unless the setter stores a new value.
        /// </summary>
        public bool IsOcrData
        {
            get
            {
                if (_isOcrData == null)
                {
                    _isOcrData = (InTrayDocument != null) && (InTrayDocument.OcrData != null);
                }
                return _isOcrData.Value;
            }
            set { _isOcrData = value; }
        }

        public LinkExistingBillController()
        {
            LoadDataOnBackgroundWorker = true;
            InvoiceDetails = new InvoiceDetails();
        }

        private LinkExistingBillFilter _filter;
        public LinkExistingBillFilter Filter
        {
            get { return _filter ?? (_filter = new LinkExistingBillFilter()); }
        }

        public event EventHandler OnFilterChanged;

        private bool _isDataLoaded;
        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            // Raises OnFilterChanged, with null arguments, only on an actual change, so each load
            // raises it twice: false when GetDataObjectList starts and true in
            // OnAfterDataListLoaded.
            set
            {
                if (value == _isDataLoaded)
                {
                    return;
                }
                _isDataLoaded = value;
                OnFilterChanged?.Invoke(this, null);
            }
        }

        protected override void OnAfterInitializedController()
        {
            var cmdParam = EntInfo.Parameters;
            if (cmdParam == null)
            {
                return;
            }
            //take parameters from parent model inTrayDocument
            InTrayDocument = cmdParam[0] as UIDocument;

            if (InTrayDocument == null)
            {
                return;
            }

            InvoiceDetails.SourceImage = InTrayDocument.SourceImage;

            if (IsOcrData)
            {
                PopulateInvoiceDetails(InTrayDocument);
            }
        }

        private void PopulateInvoiceDetails(UIDocument inTrayDocument)
        {
            var ocrData = inTrayDocument.OcrData;
            if (ocrData != null)
            {
                InvoiceDetails.Date = GetDateText(ocrData.InvoiceDate);
                InvoiceDetails.SupplierName = GetSupplierName(ocrData);
                InvoiceDetails.Amount = GetAmountText(ocrData.InvoiceAmount);
                InvoiceDetails.Invoice = GetInvoiceNumber(ocrData.InvoiceNumber);
            }

            // When OCR data yields no usable field, IsOcrData is reset to false, so the screen
            // treats the document as having no OCR data even though OcrData is present.
            if (string.IsNullOrEmpty(InvoiceDetails.Date)
                && string.IsNullOrEmpty(InvoiceDetails.SupplierName)
                && string.IsNullOrEmpty(InvoiceDetails.Amount)
                && string.IsNullOrEmpty(InvoiceDetails.Invoice))
            {
                IsOcrData = false;
            }
        }

        /// <summary>
        /// Caps the OCR invoice number at 20 characters: a 25-character value keeps its first 20,
        /// shorter values pass unchanged, and null or empty gives an empty string.
        /// </summary>
        internal string GetInvoiceNumber(string ocrInvoice)
        {
            return string.IsNullOrEmpty(ocrInvoice)
                ? string.Empty
                : ocrInvoice.Substring(0, Math.Min(ocrInvoice.Length, 20));
        }

        /// <summary>
        /// Parses with the current culture and formats as a short date in that culture; unparsable
        /// or null input gives an empty string.
        /// </summary>
        internal string GetDateText(string ocrDate)
        {
            DateTime result;
            var hasValue = DateTime.TryParse(ocrDate, out result);
            return hasValue ? result.ToShortDateString() : string.Empty;
        }

        /// <summary>
        /// Compares the OCR Abn with each card after stripping non-alphanumeric characters from
        /// both, so "12-345" matches "12345"; Australian files use the card's Abn, others its
        /// TaxIdNumber. A missing OCR number or no match gives an empty string, but unavailable
        /// lookup data throws HuxleyUIException.
        /// </summary>
        internal string GetSupplierName(IInTrayDocumentData ocr)
        {
            if (string.IsNullOrEmpty(ocr.Abn))
            {
                return string.Empty;
            }

            IEnumerable<ICardLookup> list;
            var hasData = Context.TryGetLookupData(out list);
            if (!hasData)
            {
                throw new HuxleyUIException(UIExceptionCode.Unknown);
            }

            var lookup = list.FirstOrDefault(c =>
                string.Equals(
                    Context.ComplianceRegion == ComplianceRegion.Australia
                        ? StringUtility.RemoveAllNonAlphanumericCharacters(c.Abn)
                        : StringUtility.RemoveAllNonAlphanumericCharacters(c.TaxIdNumber),
                    StringUtility.RemoveAllNonAlphanumericCharacters(ocr.Abn)));
            if (lookup == null)
            {
                return string.Empty;
            }

            // Individuals display as "Name, Name2"; other cards display CompanyName.
            return lookup.IsIndividual ? lookup.Name + ", " + lookup.Name2 : lookup.CompanyName;
        }

        /// <summary>
        /// Treats the input as cents: "12345" parses to 12345, divides to 123.45 and is formatted
        /// as currency in the current culture. Unparsable input gives an empty string.
        /// </summary>
        internal string GetAmountText(string amountInCent)
        {
            var amount = string.Empty;
            decimal amountInDecimal;

            if (!decimal.TryParse(amountInCent, out amountInDecimal))
            {
                return amount;
            }

            const int centInDollar = 100;
            var amountInDollar = amountInDecimal / centInDollar;

            return string.Format("{0:C}", amountInDollar);
        }

        /// <summary>
        /// Hides the base Context with a cast, which yields null when the base context is not an
        /// ILinkExistingBillContext.
        /// </summary>
        public new ILinkExistingBillContext Context
        {
            get { return base.Context as ILinkExistingBillContext; }
        }

        protected override IEnumerable<IPurchaseEventProjection> GetDataObjectList()
        {
            IsDataLoaded = false;
            
            var filter = ARLiveDynamicType<IGetPurchaseEventsFilter>.NewInstance();
            filter.SupplierId = Filter.SupplierId;
            filter.IsStatusAll = Filter.IsStatusAll;
            filter.ShowAttached = Filter.ShowAttached;
            // A null response or null PurchaseEvents gives null rather than an empty list;
            // otherwise events are ordered oldest first by DateOccurred.
            var purchases = Context.GetPurchaseEvents(filter)?.PurchaseEvents;
            if (purchases == null)
            {
                return null;
            }
            return purchases.OrderBy(e=> e.DateOccurred);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIInTrayPurchaseSummary, IPurchaseEventProjection> list)
        {
            IsDataLoaded = true;
        }

        /// <summary>
        /// Guid.Parse throws when DocumentId is not a GUID string. A purchase without LifecycleUid
        /// gets a fresh GUID, and one without EventUid sends Guid.Empty as text. The notification
        /// fires only when the context reports success.
        /// </summary>
        public bool LinkDocument(IPurchaseEventProjection purchase)
        {
            var ld = ARLiveDynamicType<ILinkedDocument>.NewInstance();
            ld.DocumentId = Guid.Parse(InTrayDocument.DocumentId);
            ld.BusinessEventLifecycleUid = purchase.LifecycleUid ?? Guid.NewGuid();
            ld.BusinessEventUid = (purchase.EventUid ?? Guid.Empty).ToString();
            ld.DocType = InTrayDocumentType.PurchaseOrder; //ExistingBill
            ld.BusinessEventId = purchase.Id;

            var result = Context.LinkDocument(ld);
            if (result)
            {
                UIContext.FireInTrayNotification(InTrayNotificationType.InTrayUpdateDocumentStatus);
                return true;
            }
            return false;
        }
    }

    public class InvoiceDetails
    {
        public string Date { get; set; }

        public string SupplierName { get; set; }

        public string Amount { get; set; }

        public string Invoice { get; set; }

        public System.Drawing.Image SourceImage { get; set; }
    }
}
