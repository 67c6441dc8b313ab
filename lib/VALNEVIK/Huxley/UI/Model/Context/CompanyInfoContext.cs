using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class CompanyInfoContext : UIContext, ICompanyInfoContext
    {
        public CompanyInfoContext(IUIContext session) : base(session)
        {
        }

        /// <summary>Only a file opened through a proxy server needs one; files here are opened from disk.</summary>
        public bool ProxyServiceRequired => false;

        /// <summary>The file's id with the online service; empty for a file that was never registered.</summary>
        public Guid Id => CompanyLicence.DataFileGuid ?? Guid.Empty;
    }
}
