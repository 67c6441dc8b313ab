/*
 * Checks whether a form definition template exists for a category, subcategory and name. It also
 * prompts the user about a template category that was not found.
 */
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IPreSendEmailHelper
    {
        bool FoundFormDefinitionTemplate(FormCategories category, FormSubCategories subCategory, string formName);

        void PromptUserWhenSendingNotFoundFormDefinitionTemplate(string templateCategory);
    }
}
