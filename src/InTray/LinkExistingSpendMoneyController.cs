/*
 * Backs a screen that links an in-tray document to an existing payment event. After
 * initialization, it takes a UIDocument from the first entity parameter and fills PaymentDetails
 * with display text from its OCR data. It then seeds the date filter. The base class loads payment
 * events through GetDataObjectList. That clears IsDataLoaded, and OnAfterDataListLoaded sets it
 * again, each change raising OnFilterChanged. LinkDocument builds an ILinkedDocument for the
 * chosen event and passes it to the context.
 */
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.BusinessEvents;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
	public class LinkExistingSpendMoneyController : BaseControllerBusinessObject<IPresentationPaymentsService, IPaymentEventProjection, UIInTrayPaymentSummary>
	{

		public UIDocument InTrayDocument { get; set; }
		public PaymentDetails PaymentDetails { get; set; }

		/// <summary>
		/// A null value means the flag has not been worked out yet. PopulatePaymentDetails sets it
		/// to false when the OCR data gave no usable text.
		/// </summary>
		private bool? _isOcrData;

		public bool IsOcrData
		{
			get
			{
				if (!_isOcrData.HasValue)
				{
					// The result is cached, so a read made before InTrayDocument is assigned stays
					// false until the setter is used.
					_isOcrData = InTrayDocument != null && InTrayDocument.OcrData != null;
				}
				return _isOcrData.Value;
			}
			set
			{
				_isOcrData = value;
			}
		}


		public LinkExistingSpendMoneyController()
		{
			LoadDataOnBackgroundWorker = true;
			PaymentDetails = new PaymentDetails();
		}

		public bool LinkDocument(IPaymentEventProjection linkTo)
		{
			var logger = LogManager.GetCurrentClassLogger();

			logger.Information(string.Format("In Tray - InTray document is {0}", InTrayDocument));

			// This can happen with an UnknownInTrayDocumentException.
			if (InTrayDocument == null)
			{
				return false;
			}

			var linkedDocument = ARLiveDynamicType<ILinkedDocument>.NewInstance();
			// Guid.Parse throws a FormatException if DocumentId is not a GUID string.
			linkedDocument.DocumentId = Guid.Parse(InTrayDocument.DocumentId);
			// An event with no lifecycle uid, either null or empty, is given a newly generated
			// one.
			linkedDocument.BusinessEventLifecycleUid = linkTo.LifecycleUid == null || linkTo.LifecycleUid == Guid.Empty ? Guid.NewGuid() : linkTo.LifecycleUid.Value;
			linkedDocument.BusinessEventUid = linkTo.EventUid;
			linkedDocument.DocType = InTrayDocumentType.Payment;
			linkedDocument.BusinessEventId = linkTo.Id;

			logger.Information(DescribeLinkedDocument(linkedDocument));
			return Context.LinkDocument(linkedDocument);
		}

		private static string DescribeLinkedDocument(ILinkedDocument source)
		{
			return $"{source.DocType} document {source.DocumentId} event {source.BusinessEventUid} lifecycle {source.BusinessEventLifecycleUid}";
		}

		#region filter

		private LinkExistingSpendMoneyFilter _filter;

		public LinkExistingSpendMoneyFilter Filter
		{
			get
			{
				return _filter ?? (_filter = new LinkExistingSpendMoneyFilter());
			}
		}

		public event EventHandler OnFilterChanged;

		private bool _isDataLoaded;
		public bool IsDataLoaded
		{
			get
			{
				return _isDataLoaded;
			}
			set
			{
				// OnFilterChanged is raised only on an actual change, so setting the same value
				// twice notifies once.
				if (value == _isDataLoaded) return;
				_isDataLoaded = value;

				OnFilterChanged?.Invoke(this, null);
			}
		}

		#endregion
		protected override void OnAfterInitializedController()
		{
			var param = EntInfo.Parameters;
			if (param == null)
			{
				return;
			}

			// Any parameter that is not a UIDocument leaves InTrayDocument null, and LinkDocument
			// then returns false.
			InTrayDocument = param[0] as UIDocument;
			if (InTrayDocument == null)
			{
				return;
			}
			PaymentDetails.SourceImage = InTrayDocument.SourceImage;

			// Without OCR data, the filter dates stay null.
			if (!IsOcrData)
			{
				return;
			}

			PopulatePaymentDetails(InTrayDocument);
			InitializeFilter();
		}

		private void PopulatePaymentDetails(UIDocument inTrayDocument)
		{
			IInTrayDocumentData ocr = inTrayDocument.OcrData;
			if (ocr != null)
			{
				PaymentDetails.Date = GetDateText(ocr.InvoiceDate);
				PaymentDetails.SupplierName = GetSupplierName(ocr);
				PaymentDetails.Amount = GetAmountText(ocr.InvoiceAmount);
				PaymentDetails.Invoice = GetInvoiceNumber(ocr.InvoiceNumber);
			}
			// When all four fields are empty, the document is treated as having no OCR data.
			// InitializeFilter still runs afterwards and falls back to the last seven days.
			if (string.IsNullOrEmpty(PaymentDetails.Date) && string.IsNullOrEmpty(PaymentDetails.SupplierName) &&
				string.IsNullOrEmpty(PaymentDetails.Amount) && string.IsNullOrEmpty(PaymentDetails.Invoice))
			{
				IsOcrData = false;
			}
		}

		private void InitializeFilter()
		{
			DateTime ocrDate;
			// An OCR date five days back gives a range from that date to two days back. An OCR
			// date one day back is capped at today.
			if (DateTime.TryParse(PaymentDetails?.Date, out ocrDate))
			{
				DateTime toDate = ocrDate.AddDays(3);
				Filter.ToDate = (toDate > DateTime.Now ? DateTime.Now : toDate).Date;
				Filter.FromDate = ocrDate.Date;
			}
			else
			{
				Filter.ToDate = DateTime.Now.Date;
				Filter.FromDate = DateTime.Now.AddDays(-6).Date;
			}
		}

		internal string GetInvoiceNumber(string ocrInvoice)
		{
			if (!string.IsNullOrEmpty(ocrInvoice))
			{
				// Invoice text is cut to at most 20 characters.
				return ocrInvoice.Substring(0, Math.Min(ocrInvoice.Length, 20));
			}
			return string.Empty;
		}

		internal string GetDateText(string ocrDate)
		{
			DateTime date;
			// The date is reformatted as a current-culture short date, which InitializeFilter
			// later parses back.
			return !DateTime.TryParse(ocrDate, out date) ? string.Empty : date.ToShortDateString();
		}

		internal string GetSupplierName(IInTrayDocumentData ocr)
		{
			// A missing ABN gives an empty name. Unavailable lookup data throws a
			// HuxleyUIException instead.
			if (string.IsNullOrEmpty(ocr.Abn))
				return string.Empty;
			IEnumerable<ICardLookup> cardLookup;
			if (!Context.TryGetLookupData(out cardLookup))
			{
				throw new HuxleyUIException(UIExceptionCode.UIObjectNotFound);
			}

			// Outside Australia the card's TaxIdNumber is compared, and inside Australia its Abn.
			// Both sides have non-alphanumerics stripped, and the first matching card wins.
			var card = cardLookup.FirstOrDefault(
					c => string.Equals(Context.ComplianceRegion != ComplianceRegion.Australia ? StringUtility.RemoveAllNonAlphanumericCharacters(c.TaxIdNumber) : StringUtility.RemoveAllNonAlphanumericCharacters(c.Abn), StringUtility.RemoveAllNonAlphanumericCharacters(ocr.Abn)));

			if (card == null)
				return string.Empty;
			// An individual shows as "Name, Name2", and a company shows its CompanyName.
			return card.IsIndividual ? $"{card.Name}, {card.Name2}" : card.CompanyName;

		}

		internal string GetAmountText(string amountInCent)
		{
			decimal amount;
			// The OCR amount is in cents, so "12345" becomes 123.45 in current-culture currency
			// format. Unparsable text gives an empty string.
			return !decimal.TryParse(amountInCent, out amount) ? string.Empty : string.Format("{0:C}", amount / 100);
		}

		public ILinkExistingSpendMoneyContext Context
		{
			get { return base.Context as ILinkExistingSpendMoneyContext; }
		}

		protected override IEnumerable<IPaymentEventProjection> GetDataObjectList()
		{
			// Clearing the flag here makes the later true from OnAfterDataListLoaded count as a
			// change, so listeners hear about every load.
			IsDataLoaded = false;
			var filter = ARLiveDynamicType<IGetPaymentEventsFilter>.NewInstance();
			filter.SupplierId = this.Filter.SupplierId;
			filter.FromDate = this.Filter.FromDate;
			filter.ToDate = this.Filter.ToDate;
			var result = Context.GetPaymentEvents(filter);

			var paymentEvents = (result?.PaymentEvents);
			// A null result or event list gives null. Otherwise events are sorted by DateOccurred,
			// earliest first.
			return paymentEvents?.OrderBy(c => c.DateOccurred);
		}
		protected override void OnAfterDataListLoaded(UIModelList<UIInTrayPaymentSummary, IPaymentEventProjection> list)
		{
			this.IsDataLoaded = true;
		}
	}

	/// <summary>
	/// Holds display strings for the OCR fields, along with the document's source image.
	/// </summary>
	public class PaymentDetails
	{
		public string Date { get; set; }

		public string SupplierName { get; set; }

		public string Amount { get; set; }

		public string Invoice { get; set; }
		public Image SourceImage { get; set; }
	}

	public class LinkExistingSpendMoneyFilter : IGetPaymentEventsFilter
	{
		public UICard Supplier { get; set; }

		/// <summary>
		/// The id is derived from Supplier and is null when no supplier is chosen. Set Supplier
		/// instead, because the setter throws.
		/// </summary>
		public int? SupplierId
		{
			get
			{
				if (Supplier != null)
				{
					return Supplier.Id;
				}
				return null;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public DateTime? FromDate { get; set; }

		public DateTime? ToDate { get; set; }
	}
}
