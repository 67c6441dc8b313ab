/*
 * The kinds of tax code, numbered from zero in declared order, so NonTaxable is the default.
 */
namespace VALNEVIK.Huxley.API.Entities
{
    public enum TaxCodeType
    {
        NonTaxable,
        GoodsAndServicesTax,
        Sales,
        Purchase,
        Expensable,
        TaxOnSales,
        CreditBill,
        DebitBillWithholding,
        CreditBillWithholding,
        Tax1,
        Tax2
    }
}
