/*
 * Names the categories of printed form that form templates are grouped under. None comes first, so
 * it is the value of an unset field.
 */
namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>The kinds of printed form the forms framework keeps templates for.</summary>
    public enum FormCategories
    {
        None,
        Undefined,
        Activity,
        Banking,
        Cheque,
        Cheques,
        CustomerTransactionsReceipt,
        Forms,
        Invoice,
        Invoices,
        MailingLabels,
        PaySlip,
        Payroll,
        PayrollForm,
        Printing,
        Purchase,
        PurchaseForms,
        PurchasesAndExpenses,
        Receipt,
        Remittance,
        RemittanceAdvices,
        Remittances,
        Sales,
        SalesAndIncome,
    }
}
