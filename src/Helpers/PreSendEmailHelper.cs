/*
 * Checks whether a named form template exists among a category's template definitions, and warns
 * the user with a message box when a default template cannot be found.
 */
using System.Linq;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class PreSendEmailHelper : IPreSendEmailHelper
    {
        public bool FoundFormDefinitionTemplate(FormCategories category, FormSubCategories subCategory, string formName)
        {
            // Returns true when a definition's FormTemplateName equals formName exactly. The
            // comparison is case-sensitive.
            return RFFactory.GetFormsFactory().GetFormTemplateDefinitions(category, subCategory).ToList().FirstOrDefault(t => t.FormTemplateName == formName) != null;
        }

        public void PromptUserWhenSendingNotFoundFormDefinitionTemplate(string templateCategory)
        {
            // templateCategory fills the body's format placeholder, and the remaining arguments
            // are passed to MessageBoxAlert unchanged.
            MessageBoxAlert.Show(MessageBoxAlertType.Warning, string.Format(Languages.Email_DefaultForm_NotFound_Body, templateCategory), Languages.Email_DefaultForm_NotFound_Title, MessageBoxAlertButtons.OK, Languages.OKButtonText, Languages.OKButtonText,
               Languages.OKButtonText, Languages.Email_DefaultForm_Link_Label, 32, 145, "1870100c");
        }
    }
}
