// Stand-in for the forms framework (form designer and form templates), which can't be had here.
// It holds one plain template for each kind of form, named after that kind.
using System.Collections.Generic;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.RF.Framework
{
    public class PlainFormsFactory : IFormsFactory
    {
        public IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(FormCategories category, FormSubCategories subCategory)
        {
            var name = "Plain " + (subCategory == FormSubCategories.None ? category.ToString() : subCategory.ToString());
            return new[]
            {
                new FormTemplateDefinition
                {
                    FormTemplateName = name,
                    TemplateInfo = new FormTemplateInfo { FormTemplateDisplayName = name, Category = category, SubCategory = subCategory }
                }
            };
        }
    }
}
