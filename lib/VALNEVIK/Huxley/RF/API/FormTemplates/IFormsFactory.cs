using System.Collections.Generic;

namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>The forms framework: the templates it holds for printing and sending forms.</summary>
    public interface IFormsFactory
    {
        IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(FormCategories category, FormSubCategories subCategory);
    }
}
