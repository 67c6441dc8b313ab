namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A pay slip document of a pay run.</summary>
    public interface UIDocumentByProcessPayrollClass
    {
    }
}
