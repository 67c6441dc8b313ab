/*
 * Builds the about-screen product line from the localised product and compliance-region text for
 * the current profile, an education tag for tutorial licences, and the version description.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Help
{
    public class AboutPremierController : BaseController
    {
        public string EducationTitle
        {
            get
            {
                if (!Context.CompanyLicence.IsTutorialFile)
                {
                    return string.Empty;
                }

                return "(Education)";
            }
        }

        public string ProductNameDescription
        {
            get
            {
                var product = ProductCode.GetLocalisedText(ProductProfile);
                var region = ComplianceRegion.GetLocalisedText(ProductProfile);

                // The tag gets its trailing space only when it is non-empty, so no double space
                // appears when it is absent.
                return string.Format("{0} {1} {2}{3}", product, region, string.IsNullOrEmpty(EducationTitle) ? EducationTitle : EducationTitle + " ", Context.VersionDescription);
            }
        }
    }
}
