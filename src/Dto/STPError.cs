namespace VALNEVIK.Huxley.UI.Controllers.Dto
{
    /// <summary>An error the payroll reporting server gives for a pay event.</summary>
    public class STPError
    {
    }
}
