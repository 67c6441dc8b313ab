// Stand-in for the forms framework (form designer and form templates), which can't be had here.
// It holds one plain template for each kind of form, named after that kind, and prints a form as
// a one-page PDF that names the template and the records printed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.RF.Framework
{
    public class FormsFactory : IFormsFactory
    {
        public IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(FormCategories category)
        {
            return GetFormTemplateDefinitions(category, FormSubCategories.None);
        }
        public IEnumerable<FormTemplateDefinition> GetFormTemplateDefinitions(IEnumerable<FormTemplatePair> pairs)
        {
            return pairs.SelectMany(p => GetFormTemplateDefinitions(p.Category, p.SubCategory)).ToList();
        }
        public event EventHandler<PdfGeneratedEventArgs> PdfGenerated;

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

        /// <summary>Opens the form as a PDF in the desktop's viewer.</summary>
        public void ShowFormPreview(FormTemplateDefinition formTemplateDefinition, FormPrintingParams printingParams)
        {
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            StartGeneratePdfForm(formTemplateDefinition, new List<FormPrintingParams> { printingParams }, fileName);
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        /// <summary>Hands the forms, as a PDF, to the desktop's print command.</summary>
        public void PrintForms(FormTemplateDefinition formTemplateDefinition, List<FormPrintingParams> printingParams)
        {
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            StartGeneratePdfForm(formTemplateDefinition, printingParams, fileName);
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true, Verb = "print" });
        }

        public void StartGeneratePdfForm(FormTemplateDefinition formTemplateDefinition, List<FormPrintingParams> printingParams, string fileName)
        {
            var lines = new[] { formTemplateDefinition.FormTemplateName }
                .Concat(printingParams.Select(p => "Record " + p.RecordId + (p.Uid == Guid.Empty ? "" : " (" + p.Uid + ")")));
            var text = string.Join(" ", lines.Select((l, i) => (i == 0 ? "72 770 Td" : "0 -18 Td") + " (" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
            var content = "BT /F1 12 Tf " + text + " ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + Encoding.ASCII.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(fileName, Encoding.ASCII.GetBytes(pdf.ToString()));
            PdfGenerated?.Invoke(this, new PdfGeneratedEventArgs(true));
        }
    }
}
