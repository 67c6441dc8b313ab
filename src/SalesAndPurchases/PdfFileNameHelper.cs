/*
 * Builds the PDF file name for a printed form by joining a short prefix to the event id. The
 * prefix comes from the form category and from the first printing parameter of the matching type,
 * and falls back to a letter or to AR when that parameter is absent.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.RF.API.Core.ViewModels;
	using VALNEVIK.Huxley.RF.API.FormTemplates;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Quotes;
	using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Reminders;

	public class PdfFileNameHelper
	{
		/// <summary>
		/// Returns a PDF file name made of a prefix for the form category and status followed by the event id
		/// </summary>
		public static string Generate(FormCategories formCategory, IEnumerable<FormPrintingParams> formPrintingParams, string eventId)
		{
			if (formPrintingParams == null)
			{
				throw new ArgumentNullException("formPrintingParams");
			}

			if (string.IsNullOrEmpty(eventId))
			{
				throw new ArgumentNullException("eventId");
			}
			// Default prefix
			string filenamePrefix = "AR";
			// Purchase forms use the first three letters of the status name in upper case: a
			// status named Order gives ORD. Without a purchase parameter the prefix is P.
			if (formCategory == FormCategories.Purchase)
			{
				FormPurchaseParams purchasesParams = formPrintingParams.OfType<FormPurchaseParams>().FirstOrDefault();
				filenamePrefix = purchasesParams != null ? purchasesParams.PurchaseStatus.ToString().Substring(0, 3).ToUpper() : "P";
			}
			// Categories other than Purchase and Invoice keep the AR prefix.
			if (formCategory == FormCategories.Invoice)
			{
				FormInvoiceParams invoiceParams = formPrintingParams.OfType<FormInvoiceParams>().FirstOrDefault();
				filenamePrefix = invoiceParams != null ? GetFilenamePrefix(invoiceParams.InvoiceStatus) : "I";
			}
			// For example, prefix INV and event id 1042 give INV1042.pdf.
			return string.Format("{0}{1}.pdf", filenamePrefix, eventId);
		}

		private static string GetFilenamePrefix(FormInvoiceStatus invoiceStatus)
		{
			switch (invoiceStatus)
			{
				case FormInvoiceStatus.Invoice:
					return "INV";
				case FormInvoiceStatus.InvoiceOrder:
					return "ORD";
				case FormInvoiceStatus.Quote:
					return "QUO";
				// Statuses not listed here get AR, the same prefix as the default.
				default:
					return "AR";
			}
		}

	}
}
