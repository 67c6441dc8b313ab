using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>A company file reached through its connection, apart from the one the session has open.</summary>
    public class UICompanyFile : UIObject<ICompanyFile>
    {
        public UICompanyFile()
        {
        }

        public UICompanyFile(ICompanyFile companyFile) : base(companyFile)
        {
        }
    }
}
