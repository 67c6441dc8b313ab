using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;

namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>The forms framework: the templates it holds for printing and sending forms.</summary>
    public interface IFormsFactory
    {
        IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(FormCategories category, FormSubCategories subCategory);
        IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(FormCategories category);
        IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(IEnumerable<FormTemplatePair> pairs);
        event EventHandler<PdfGeneratedEventArgs> PdfGenerated;
        void StartGeneratePdfForm(FormTemplateDefinition formTemplateDefinition, List<FormPrintingParams> printingParams, string fileName);
    }
}
