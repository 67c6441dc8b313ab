/*
 * None is zero, so an unset kind is None, with UNKNOWN a separate value. The rest are in
 * alphabetical order with implicit values, so inserting one renumbers all that follow.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>The kinds of record imported and exported.</summary>
    public enum ImportExportTypes
    {
        None,
        UNKNOWN,
        Account,
        AccountantsLink,
        Activity,
        ActivitySlip,
        Card,
        CashPayment,
        CashReceipts,
        ContactLog,
        CustomList,
        InventoryAdj,
        Item,
        Job,
        Journal,
        JournalTransaction,
        Purchase,
        Sale,
        TaxCode,
        Timesheet
    }
}
