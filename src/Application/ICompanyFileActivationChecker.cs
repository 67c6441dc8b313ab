namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    /// <summary>A class / object for checking the activation state of a company file.</summary>
    public interface ICompanyFileActivationChecker
    {
        /// <summary>Check the activation / trial / change of license state of a company file.</summary>
        /// <returns>True if activation is resolved and the session can continue.</returns>
        bool Check();
    }
}
