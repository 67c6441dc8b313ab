using System.Collections.Generic;

namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    public static class FormsFactoryExtensions
    {
        /// <summary>The form templates of a category that has no sub-categories.</summary>
        public static IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(this IFormsFactory factory, FormCategories category)
        {
            return factory.GetFormTemplateDefinitions(category, FormSubCategories.None);
        }
    }
}
