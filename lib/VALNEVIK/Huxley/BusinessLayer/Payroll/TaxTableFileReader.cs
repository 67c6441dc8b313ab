/*
 * Parses a tax table text file in one pass, tracking which section it is in. Read keeps two pieces
 * of state: whether it is in the header, and the scale being filled. Section lines switch that
 * state, and every other line goes to ReadHeaderLine or ReadScaleLine. A bad line throws
 * InvalidDataException with its line number, and the whole file is rejected unless it has a
 * revision date and at least one scale.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VALNEVIK.Huxley.BusinessLayer.Payroll
{
    /// <summary>
    /// Reads a tax table file. It is text: a [Header] section of Name=Value lines
    /// (MinProductVersion, RevisionDate as yyyy-MM-dd), then for each tax scale a "[Scale] name"
    /// line followed by lines "weekly earnings less than, a, b" (tax = earnings x a - b).
    /// Blank lines and lines starting with # are skipped.
    /// </summary>
    public class TaxTableFileReader
    {
        /// <summary>
        /// Returns a fresh reader on each call; the reader has no fields, so any instance does the
        /// same work.
        /// </summary>
        public static TaxTableFileReader Get()
        {
            return new TaxTableFileReader();
        }

        public TaxTableFile Read(string path)
        {
            var file = new TaxTableFile();
            TaxTableFileScale scale = null;
            var inHeader = false;
            // Counts every physical line, blank and comment lines included, so the numbers in
            // errors match the file.
            var number = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                number++;
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.Equals("[Header]", StringComparison.OrdinalIgnoreCase))
                {
                    inHeader = true;
                    // Clearing the scale sends lines after a later [Header] to the header, not to
                    // the last scale.
                    scale = null;
                }
                else if (line.StartsWith("[Scale]", StringComparison.OrdinalIgnoreCase))
                {
                    inHeader = false;
                    // The description is the rest of the line, trimmed, so "[Scale] A" gives "A".
                    // A scale with no lines is still kept.
                    scale = new TaxTableFileScale { Description = line.Substring("[Scale]".Length).Trim() };
                    file.Scales.Add(scale);
                }
                else if (inHeader)
                {
                    ReadHeaderLine(file.Header, line, number);
                }
                else if (scale != null)
                {
                    scale.Lines.Add(ReadScaleLine(line, number));
                }
                else
                {
                    // A data line before any [Header] or [Scale] line has no section to go to.
                    throw new InvalidDataException($"Line {number} of the tax table file is outside a section.");
                }
            }
            // A missing RevisionDate is detected as the default DateTime. MinProductVersion is not
            // required.
            if (file.Scales.Count == 0 || file.Header.TaxTableVersion.RevisionDate == default(DateTime))
            {
                throw new InvalidDataException("The tax table file has no revision date or no tax scales.");
            }
            return file;
        }

        private static void ReadHeaderLine(TaxTableFileHeader header, string line, int number)
        {
            // Splitting at the first = only lets a value itself contain =.
            var parts = line.Split(new[] { '=' }, 2);
            var value = parts.Length == 2 ? parts[1].Trim() : throw new InvalidDataException($"Line {number} of the tax table file is not Name=Value.");
            // Names must match exactly, case included, and unknown names are ignored. A malformed
            // version or date throws FormatException from Parse or ParseExact.
            switch (parts[0].Trim())
            {
                case "MinProductVersion":
                    header.MinProductVersion = Version.Parse(value);
                    break;
                case "RevisionDate":
                    header.TaxTableVersion.RevisionDate = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
            }
        }

        private static API.Entities.PayrollAU.TaxTableLine ReadScaleLine(string line, int number)
        {
            // Fields are parsed with the invariant culture, so the decimal point is a dot, and a
            // field that fails to parse becomes null. "500, 0.2, 10" gives 500, 0.2 and 10, so
            // earnings of 400 pay 400 × 0.2 − 10 = 70.
            var values = line.Split(',').Select(v => decimal.TryParse(v.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? (decimal?)d : null).ToList();
            // A trailing comma makes a fourth, empty field, which fails this check.
            if (values.Count != 3 || values.Any(v => v == null))
            {
                throw new InvalidDataException($"Line {number} of the tax table file is not three numbers.");
            }
            return new API.Entities.PayrollAU.TaxTableLine { EarningsLessThan = values[0].Value, CoefficientA = values[1].Value, CoefficientB = values[2].Value };
        }
    }
}
