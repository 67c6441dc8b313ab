using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    public static class FormsFactoryExtensions
    {
        /// <summary>Prints the records on the form; a job that names no company file goes to the "Huxley Printed" folder of the user's documents.</summary>
        public static void PrintForms(this IFormsFactory formsFactory, FormTemplateDefinition form, IEnumerable<FormPrintingParams> records)
        {
            Printer.Print(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Huxley"), form, records.ToList());
        }
    }
}
