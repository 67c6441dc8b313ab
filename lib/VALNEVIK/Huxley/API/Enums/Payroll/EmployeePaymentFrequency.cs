namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The pay frequency a pay run pays; the first values match the employees' frequency of pay.</summary>
    public enum EmployeePaymentFrequency
    {
        Weekly = 0,
        Fortnightly = 1,
        TwiceMonthly = 3,
        Semimonthly = TwiceMonthly,
        Monthly = 4,
        Quarterly = 5,
        Contractors = 6,
        Daily = 7,
        OneOffPayment = 8,
    }
}
