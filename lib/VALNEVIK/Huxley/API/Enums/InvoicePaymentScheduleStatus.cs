/*
 * States of an invoice payment schedule; Open is the zero default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum InvoicePaymentScheduleStatus
    {
        Open,
        PartiallyPaid,
        Paid,
        Pending
    }
}
