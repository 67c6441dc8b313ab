namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>What a line of a purchase being entered is: an amount (service, item, professional or miscellaneous), a heading, a subtotal or the freight.</summary>
    public enum EnterPurchasesLineTypes
    {
        Transaction,
        Header,
        SubTotal,
        Freight,
        LineItem = Transaction,
        Item = Transaction,
        RegularRow = Transaction,
        HeaderRow = Header,
        SubTotalRow = SubTotal
    }
}
