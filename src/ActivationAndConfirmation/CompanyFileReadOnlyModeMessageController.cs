/*
 * Supplies the caption, title and body text for the message shown when a company file is
 * read-only. The body names the step still needed: confirmation for an activated or just-migrated
 * file, activation otherwise.
 */
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation
{
    public class CompanyFileReadOnlyModeMessageController : BaseController
    {
        public string GetFormCaption()
        {
            return ProductCode.GetLocalisedText(ProductProfile);
        }

        public string GetTitleText()
        {
            return Languages.CompanyFile_ReadOnlyModeInformation_Title;
        }

        public string GetContentText()
        {
            // A just-migrated file counts as activated here, so its message asks for confirmation.
            bool isFileActivated = Context.CompanyLicence.IsActivated || Context.CompanyLicence.IsCompanyFileJustMigrated;
            Func<string> result = () => isFileActivated ? "Confirm" : "Activate";
            // The word goes into the format twice: lower-case as placeholder 0 and capitalised as
            // placeholder 1.
            return string.Format(Languages.CompanyFile_ReadOnlyModeInformation_Content, result().ToLower(), result());
        }
    }
}
