/*
 * Lets an import error page open a support web page chosen by compliance region, or the import log
 * file whose path is passed as the page's only parameter.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Utilities.Win32;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExportForms
{
    public class ImportRetailManagerErrorPageController : BaseController
    {
        private const string NzUrl = "http://support-nz.example/cgi-bin/support.cfg/php/enduser/std_adp.php?p_faqid=33722";
        private const string AUUrl = "http://support-au.example/cgi-bin/support.cfg/php/enduser/std_adp.php?p_faqid=33722";

        public void OpenBrowser()
        {
            // NZ compliance uses the NZ constant; any other region uses the AU constant.
            Win32Wrapper.LaunchWebBrowser(ComplianceRegion == ComplianceRegion.NZ ? NzUrl : AUUrl);
        }

        public void OpenLogfile()
        {
            // Exactly one parameter is required, and it is cast to string, so a non-string value
            // throws InvalidCastException.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Length != 1)
                throw new ArgumentException("EntInfo.Parameters should have value of the log file path");

            Win32Wrapper.LaunchTextFile((string)EntInfo.Parameters[0]);
        }
    }
}
