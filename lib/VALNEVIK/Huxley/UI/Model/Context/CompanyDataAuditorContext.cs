using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the company data auditor.</summary>
    public class CompanyDataAuditorContext : UIContext, ICompanyDataAuditorContext
    {
        public CompanyDataAuditorContext(IUIContext session) : base(session)
        {
        }
    }
}
