namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>The single touch payroll screens' contract, under the name the pay run screens import it by.</summary>
    public interface IStpBaseController : VALNEVIK.Huxley.UI.Controllers.Payroll.IStpBaseController
    {
    }
}
