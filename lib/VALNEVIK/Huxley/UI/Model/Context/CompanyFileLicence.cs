using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The licence state of an open company file. The program makes no tutorial files, so no file
    /// is one; this is not read from the file, so no stored value can change a licence check.
    /// </summary>
    public class CompanyFileLicence : IUICompanyFileLicence
    {
        public bool IsTutorialFile => false;

        /// <summary>Only an activated file is registered under an id and a serial number; no file here is activated.</summary>
        public System.Guid? DataFileGuid => null;

        public string SerialNumber => null;
    }
}
