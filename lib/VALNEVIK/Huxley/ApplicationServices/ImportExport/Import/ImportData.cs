using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.ApplicationServices.ImportExport.Import
{
    /// <summary>
    /// Reads an import file record by record: a record is the lines up to a blank line, each line
    /// split into fields (by commas for comma files, else by tabs); a header line is skipped.
    /// </summary>
    public class ImportData : IDisposable
    {
        private const int BatchSize = 100;
        private readonly StreamReader _reader;
        private readonly char _separator;
        private string _line;

        public ImportData(Stream stream, ImportExportFormat format, ImportExportFirstLine firstLine, ImportExportRecordFormat recordFormat)
        {
            _reader = new StreamReader(stream);
            _separator = format == ImportExportFormat.Comma ? ',' : '\t';
            _line = _reader.ReadLine();
            if (firstLine == ImportExportFirstLine.Header && _line != null)
            {
                _line = _reader.ReadLine();
            }
        }

        public bool EndOfData => _line == null;

        public IList<ImportRecord> GetNextRecords()
        {
            var records = new List<ImportRecord>();
            while (!EndOfData && records.Count < BatchSize)
            {
                var record = new ImportRecord();
                for (; _line != null && _line.Trim().Length > 0; _line = _reader.ReadLine())
                {
                    record.Fields.Add(_line.Split(_separator));
                }
                for (; _line != null && _line.Trim().Length == 0; _line = _reader.ReadLine())
                {
                }
                if (record.Fields.Any())
                {
                    records.Add(record);
                }
            }
            return records;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
