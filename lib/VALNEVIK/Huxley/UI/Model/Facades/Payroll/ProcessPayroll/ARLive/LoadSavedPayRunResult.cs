namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>What the user chose for a saved pay run: leave, throw it away or carry on with it.</summary>
    public enum LoadSavedPayRunResult
    {
        Cancelled,
        Discard,
        Continue,
    }
}
