/*
 * Exports mail-merge rows to a data file. The columns are the properties that carry
 * MailMergeFieldFormatAttribute on the first row's type. Text turns each value into a string, then
 * the chosen DataExportType decides quoting, escaping and layout, and the whole text is written at
 * once. The constructor copies the rows to a list, so later changes to the passed sequence don't
 * reach the export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;

namespace VALNEVIK.Huxley.MsOffice.Integration
{
    /// <summary>
    /// Writes merge rows to a file, one column per MailMergeFieldFormat property: comma-separated
    /// for a spreadsheet, tab-separated, an HTML table, or fixed-width columns of each field's
    /// length.
    /// </summary>
    public class DataExtractor : IDataExtractor
    {
        private readonly DataExportType _type;
        private readonly List<IMailMergeData> _rows;

        public DataExtractor(DataExportType type, IEnumerable<IMailMergeData> rows)
        {
            _type = type;
            _rows = rows?.ToList() ?? new List<IMailMergeData>();
        }

        public void ExportToDataFile(string fileName)
        {
            // The column list comes from the first row's runtime type and is read from every row,
            // so all rows need that type; with no rows there are no columns.
            var fields = _rows.Count == 0 ? new List<Tuple<PropertyInfo, MailMergeFieldFormatAttribute>>() :
                _rows[0].GetType().GetProperties()
                    .Select(p => Tuple.Create(p, p.GetCustomAttribute<MailMergeFieldFormatAttribute>()))
                    .Where(f => f.Item2 != null).ToList();
            // A column's header is the attribute's FieldName, or the property name when FieldName
            // is null.
            var names = fields.Select(f => f.Item2.FieldName ?? f.Item1.Name).ToList();
            var rows = _rows.Select(r => fields.Select(f => Text(f.Item1.GetValue(r), f.Item2.Format)).ToList()).ToList();
            var text = new StringBuilder();
            switch (_type)
            {
                case DataExportType.Excel:
                    // Every header and value is quoted, so commas inside a value stay in one cell.
                    text.AppendLine(string.Join(",", names.Select(Quote)));
                    rows.ForEach(r => text.AppendLine(string.Join(",", r.Select(Quote))));
                    break;
                case DataExportType.Tab:
                    text.AppendLine(string.Join("\t", names));
                    // Tabs inside values become spaces so they can't split a column; the header is
                    // written as it is.
                    rows.ForEach(r => text.AppendLine(string.Join("\t", r.Select(v => v.Replace('\t', ' ')))));
                    break;
                case DataExportType.Html:
                    text.AppendLine("<html><body><table>");
                    // Names and values are HTML-encoded, so a value such as a<b shows as text.
                    text.AppendLine("<tr>" + string.Concat(names.Select(n => "<th>" + WebUtility.HtmlEncode(n) + "</th>")) + "</tr>");
                    rows.ForEach(r => text.AppendLine("<tr>" + string.Concat(r.Select(v => "<td>" + WebUtility.HtmlEncode(v) + "</td>")) + "</tr>"));
                    text.AppendLine("</table></body></html>");
                    break;
                case DataExportType.FixedFileFormat:
                    // No header row is written; each value is cut or padded to its attribute's
                    // Length, so with length 5 abc becomes abc plus two spaces and abcdefg becomes
                    // abcde.
                    rows.ForEach(r => text.AppendLine(string.Concat(r.Select((v, i) => Fixed(v, fields[i].Item2.Length)))));
                    break;
            }
            // A type not handled above leaves the text empty, and the file is still written.
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }

        private static string Text(object value, string format)
        {
            var formattable = value as IFormattable;
            // A value gets the attribute's Format only if it is IFormattable, so 12.5m with 0.00
            // gives 12.50 with the current culture's separator, since no provider is passed. Other
            // values use ToString with line breaks turned into spaces, and null becomes empty.
            return formattable != null && format != null ? formattable.ToString(format, null) : (value?.ToString() ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ');
        }

        private static string Quote(string value)
        {
            // Doubles each inner quote, then wraps the result in quotes, so a"b becomes "a""b".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static string Fixed(string value, int length)
        {
            return value.Length >= length ? value.Substring(0, length) : value.PadRight(length);
        }
    }
}
