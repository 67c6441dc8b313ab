/*
 * Remembers, for each form type, the name of the form last used, one LastUsedForm row per type.
 * Reading prefers a stored row; without one, types listed in NotKeptInSession fall back to the
 * company's default form name and all others give null. Writing inserts or updates the row and
 * saves at once, so the next read returns the new name.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.RF.Framework.Forms;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CompanyDefaultFormContainerService : ICompanyDefaultFormContainerService
    {
        /// <summary>
        /// Form types whose lookup falls back to CompanyDefaultForms when no row is stored;
        /// Contains searches the array linearly, and the order has no effect.
        /// </summary>
        private static readonly CompanyDefaultFormType[] NotKeptInSession =
        {
            CompanyDefaultFormType.BriefStatement,
            CompanyDefaultFormType.CashSale,
            CompanyDefaultFormType.CashSaleLabel,
            CompanyDefaultFormType.CashSalePackingSlip,
            CompanyDefaultFormType.Cheque,
            CompanyDefaultFormType.CustomerOrder,
            CompanyDefaultFormType.EmailedPaySlips,
            CompanyDefaultFormType.FSMailingLabel,
            CompanyDefaultFormType.InvoiceLabel,
            CompanyDefaultFormType.InvoicePackingSlip,
            CompanyDefaultFormType.LastUsedARDirectInvoicesForm,
            CompanyDefaultFormType.LastUsedARInvoicesForm,
            CompanyDefaultFormType.LastUsedBackOrdersForm,
            CompanyDefaultFormType.LastUsedInvoiceTimeBillingTimesheetForm,
            CompanyDefaultFormType.LastUsedNonTimeBilledsForm,
            CompanyDefaultFormType.LastUsedNonTimeBillingsForm,
            CompanyDefaultFormType.LastUsedOrdersForm,
            CompanyDefaultFormType.LastUsedPacksForm,
            CompanyDefaultFormType.LastUsedPicksForm,
            CompanyDefaultFormType.LastUsedQuotesForm,
            CompanyDefaultFormType.LastUsedTimeBillingForm,
            CompanyDefaultFormType.Order,
            CompanyDefaultFormType.OrderLabel,
            CompanyDefaultFormType.OrderPackingSlip,
            CompanyDefaultFormType.OverDueStatement,
            CompanyDefaultFormType.PayCheque,
            CompanyDefaultFormType.PaySlip,
            CompanyDefaultFormType.PaymentAdviceSuperannuation,
            CompanyDefaultFormType.PaymentAdviceSuppliers,
            CompanyDefaultFormType.PaymentAdviceTaxAgencies,
            CompanyDefaultFormType.PrintReceipt,
            CompanyDefaultFormType.ProductInvoice,
            CompanyDefaultFormType.QuoteLabel,
            CompanyDefaultFormType.Sales_CustomerStatementLayout,
            CompanyDefaultFormType.Sales_StatementLayout,
            CompanyDefaultFormType.ServiceInvoice,
            CompanyDefaultFormType.TimeBillingInvoice,
            CompanyDefaultFormType.PurchaseOrderOutstanding,
            CompanyDefaultFormType.PurchaseTobeBilled,
            CompanyDefaultFormType.PurchaseTobeDelivered,
            CompanyDefaultFormType.DefaultBillForm,
            CompanyDefaultFormType.DefaultPurchaseOrderForm,
            CompanyDefaultFormType.DefaultPurchaseQuoteOutForm,
            CompanyDefaultFormType.PurchaseItemPrint,
            CompanyDefaultFormType.PurchaseServiceOnly,
            CompanyDefaultFormType.PurchaseServicePrint,
            CompanyDefaultFormType.ReceivablesPrintEFTRemittanceAdvice,
            CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceAll,
            CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceCheque,
            CompanyDefaultFormType.SupplierPaymentChequePrinting,
            CompanyDefaultFormType.SupplierPaymentRemittanceChequePrinting,
            CompanyDefaultFormType.SupplierPaymentRemittancePrinting
        };

        private readonly CompanyFileDatabase _database;

        public CompanyDefaultFormContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// A stored row wins even for listed types. A row whose FormName is null counts as no row,
        /// because ?? moves on to the fallback.
        /// </summary>
        public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType)
        {
            // Kinds the session keeps no last used form for (statements, receipts, sales labels and packing slips, orders, cash sales, the sale kinds of the advanced print filters, purchases to print, remittance advices) fall back to the company's default form.
            return _database.Table<LastUsedForm>().FirstOrDefault(f => f.FormType == formType)?.FormName
                ?? (NotKeptInSession.Contains(formType) ? CompanyDefaultForms.GetCompanyDefaultFormNameByType(formType) : null);
        }

        public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            var table = _database.Table<LastUsedForm>();
            // An existing row for the type is updated rather than a second one added, which keeps
            // one row per type as long as rows are only added here.
            var stored = table.FirstOrDefault(f => f.FormType == formType);
            if (stored == null)
            {
                table.Add(new LastUsedForm { FormType = formType, FormName = formName });
            }
            else
            {
                stored.FormName = formName;
            }
            // Saving on every call keeps the choice without any later save by the caller.
            _database.Save();
        }
    }
}
