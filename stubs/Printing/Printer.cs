// Stand-in for the computer's printer: no printer can be had here, so each print job is rendered
// by the forms framework as a PDF into a "Printed" folder beside the open company file.
using System;
using System.Collections.Generic;
using System.IO;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class Printer
    {
        /// <summary>Prints the records on the form and answers the file the job went to.</summary>
        public static string Print(string companyFilePath, FormTemplateDefinition form, List<FormPrintingParams> records)
        {
            var folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(companyFilePath)), Path.GetFileNameWithoutExtension(companyFilePath) + " Printed");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, form.FormTemplateName + " " + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".pdf");
            RFFactory.GetFormsFactory().StartGeneratePdfForm(form, records, path);
            return path;
        }
    }
}
