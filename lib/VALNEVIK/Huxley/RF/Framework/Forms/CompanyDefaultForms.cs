using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.RF.Framework.Forms
{
    /// <summary>The form each kind of form uses until the company picks another: the forms framework's plain form of its category.</summary>
    public static class CompanyDefaultForms
    {
        public static string GetCompanyDefaultFormNameByType(CompanyDefaultFormType formType)
        {
            return "Plain " + CategoryOf(formType);
        }

        private static FormCategories CategoryOf(CompanyDefaultFormType formType)
        {
            switch (formType)
            {
                case CompanyDefaultFormType.SpendMoney:
                    return FormCategories.Cheques;
                case CompanyDefaultFormType.ReceiveMoney:
                case CompanyDefaultFormType.CustomerReceipt:
                case CompanyDefaultFormType.SupplierReceipt:
                case CompanyDefaultFormType.CustomerReceiptWithInvoice:
                case CompanyDefaultFormType.SupplierReceiptWithBill:
                    return FormCategories.Receipt;
                case CompanyDefaultFormType.SupplierPayment:
                case CompanyDefaultFormType.SupplierPaymentWithBill:
                    return FormCategories.Remittances;
                case CompanyDefaultFormType.PurchaseOrder:
                case CompanyDefaultFormType.SupplierCredit:
                case CompanyDefaultFormType.SupplierStatement:
                case CompanyDefaultFormType.SupplierReceivable:
                    return FormCategories.Purchase;
                case CompanyDefaultFormType.TransactionJournal:
                case CompanyDefaultFormType.BanktoBankTransfer:
                    return FormCategories.Banking;
                default:
                    return FormCategories.Invoices;
            }
        }
    }
}
