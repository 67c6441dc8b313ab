using System;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>The date range the company data auditor checks.</summary>
    public interface IUICompanyDataAuditorHelper
    {
        DateTime FromDate { get; set; }

        DateTime ToDate { get; set; }
    }
}
