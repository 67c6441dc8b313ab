namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>What the user chose on leaving a pay run with employees' pays: stay, or keep the pays to carry on later.</summary>
    public enum ActivePayRunState
    {
        Cancelled,
        NewPay,
    }
}
