using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the company data auditor.</summary>
    public interface ICompanyDataAuditorContext : IUIContext
    {
    }
}
