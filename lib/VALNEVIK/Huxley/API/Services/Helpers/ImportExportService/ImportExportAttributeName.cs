/*
 * Empty, the first member, is zero, so an unset attribute is Empty. Members are grouped by their
 * record prefix: accounts, cards, items, then journal transaction lines. As all values are
 * implicit, inserting a member shifts the number of every member after it.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>
    /// The fields imported and exported: the record kind, then the name of the record's field.
    /// </summary>
    public enum ImportExportAttributeName
    {
        Empty,
        Account_AccountNumber,
        Account_Name,
        Account_IsHeader,
        Account_OpeningBalance,
        Account_ParentAccountIdentifier,
        Card_CardID,
        Card_Name,
        Card_Name2,
        Card_CompanyName,
        Card_Abn,
        Card_Identifiers,
        Card_IsIndividual,
        Item_ItemNumber,
        Item_ItemName,
        Item_Description,
        Item_IsSold,
        Item_IsBought,
        Item_IsInventory,
        JournalTransaction_Date,
        JournalTransaction_AccountNumber,
        JournalTransaction_Src,
        JournalTransaction_IdNumber,
        JournalTransaction_Memo,
        JournalTransaction_Debit,
        JournalTransaction_Credit
    }
}
