/*
 * Terms are numbered from zero, so CashOnDelivery is the default value of a new variable.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>When a balance falls due.</summary>
    public enum PaymentTermsType
    {
        CashOnDelivery,
        Prepaid,
        InAGivenNumberOfDays,
        OnADayOfTheMonth,
        NumberOfDaysAfterEndOfMonth,
        DayOfMonthAfterEndOfMonth
    }
}
