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
        /// <summary>Shows the form of one record on screen.</summary>
        void ShowFormPreview(FormTemplateDefinition formTemplateDefinition, FormPrintingParams printingParams);
        /// <summary>Sends the forms of the records to the printer.</summary>
        void PrintForms(FormTemplateDefinition formTemplateDefinition, List<FormPrintingParams> printingParams);
    }
}
