using System.Collections.Generic;
using System.IO;
using System.Text;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Imports the file the retail point-of-sale program exports: a header line (tagged
    /// "[Exported]" until imported), then its day's takings as journal entries separated by blank
    /// lines, each line holding date, memo, account number, debit and credit separated by tabs.
    /// Each entry is recorded as a general journal entry, as the accountant's entries are.
    /// </summary>
    public class RetailManagerImportService : IRetailManagerImportService
    {
        private readonly CompanyFileDatabase _database;

        public RetailManagerImportService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public event ImportRetailManagerProgress ImportRetailManagerProgress;

        /// <summary>Reads the file without closing it, so the header can be rewritten in it afterwards.</summary>
        public IImportExportContext OpenData(Stream stream)
        {
            var data = new RetailFile();
            using (var reader = new StreamReader(stream, Encoding.UTF8, false, 1024, true))
            {
                data.Header = reader.ReadLine();
                IList<string[]> entry = null;
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    if (line.Trim().Length == 0)
                    {
                        entry = null;
                        continue;
                    }
                    if (entry == null)
                    {
                        data.Entries.Add(entry = new List<string[]>());
                    }
                    entry.Add(line.Split('\t'));
                }
            }
            return data;
        }

        public string GetHeader(IImportExportContext data)
        {
            return ((RetailFile)data).Header;
        }

        public IEnumerable<IImportResult> ImportData(IImportExportContext data, bool suppressChanges)
        {
            var journal = new ReceiveFromAccountantService(_database);
            var count = 0;
            foreach (var entry in ((RetailFile)data).Entries)
            {
                foreach (var result in journal.ImportData(new[] { entry }, suppressChanges))
                {
                    yield return result;
                }
                ImportRetailManagerProgress?.Invoke(this, new ImportRetailManagerProgressEventArgs { TotalProcessed = ++count });
            }
        }

        private class RetailFile : IImportExportContext
        {
            public string Header { get; set; }

            public IList<IList<string[]>> Entries { get; } = new List<IList<string[]>>();

            public void Close()
            {
                Entries.Clear();
            }

            public void Dispose()
            {
                Close();
            }
        }
    }
}
