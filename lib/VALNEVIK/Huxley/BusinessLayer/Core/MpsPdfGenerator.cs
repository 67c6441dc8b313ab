/*
 * Builds a PDF 1.4 file by hand from plain text lines. GeneratePdf collects header lines from the
 * report, then Group appends a title line and one line per payment for each of the three groups.
 * The lines become a single text content stream, which is wrapped in five numbered objects
 * followed by a cross-reference table of their byte offsets. Everything is ASCII, so a
 * StringBuilder length equals a byte offset in the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.API.MPS.ImportAssist.Controllers;

namespace VALNEVIK.Huxley.BusinessLayer.Core
{
    /// <summary>Writes the payment report of an imported statement as a one-page PDF of text lines.</summary>
    public class MpsPdfGenerator
    {
        public void GeneratePdf(ImportAssistPaymentParams report, string fileName)
        {
            var lines = new List<string>
            {
                "Payment report: " + report.PaymentCompanyName, report.CompanyAddress,
                "Processed " + report.PaymentProcessedDate + " " + report.PaymentProcessedTime + ", file " + report.FileName,
                "Advice " + report.AdviceDate + ", payee " + report.PayeeNumber + ", lodgement " + report.LodgementReference,
                "Deposit " + report.DepositDate.ToString("dd/MM/yyyy") + " of " + report.DepositAmount.ToString("N2") + " to " + report.BankAccount + ", statement " + report.StatementReference
            };
            // The groups print in this order, each with the total passed in from the report.
            Group(lines, "Processed", report.Lines, report.PaymentProcessedTotalAmount);
            Group(lines, "Processed with warnings", report.ProcessedWarningLines, report.PaymentProcessedWaringsTotalAmount);
            Group(lines, "Not processed", report.NotProcessedLines, report.PaymentNotProcessedTotalAmount);

            var text = string.Join(" ", lines.Select((l, i) => (i == 0 ? "50 800 Td" : "0 -14 Td") + " (" + (l ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
            var content = "BT /F1 10 Tf " + text + " ET";
            // Array positions fix the object numbers 1 to 5, which the references 2 0 R to 5 0 R
            // rely on. The stream's Length is its ASCII byte count, one byte per character.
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
                // The offset is taken before the "n 0 obj" header, because the cross-reference
                // table must point at that header. The first object lands at 9, just after
                // "%PDF-1.4\n".
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            // Entry 0 is the required free entry, so the table has objects.Length + 1 = 6 entries,
            // matching /Size below.
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            // Each offset is padded to ten digits, as in 0000000009.
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            // startxref gives the byte offset of the xref keyword, captured before the table was
            // appended.
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(fileName, Encoding.ASCII.GetBytes(pdf.ToString()));
        }

        private static void Group(List<string> lines, string title, List<IPaymentStatementLine> payments, decimal total)
        {
            // The count comes from the list, but the total is printed as given rather than summed
            // here. N2 prints two decimals with the current culture's separators, for example
            // 1234.5 as 1,234.50.
            lines.Add(title + ": " + payments.Count + ", total " + total.ToString("N2"));
            lines.AddRange(payments.Select(p => "  " + p.PaymentAdjustmentDate.ToString("dd/MM/yyyy") + "  " + p.InvoiceNumber + "  " + p.CustomerName + "  " + p.ProviderType + " " + p.PaymentMethod + "  " + p.Amount.ToString("N2")));
        }
    }
}
