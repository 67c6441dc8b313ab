using System.IO;
using System.IO.Compression;
using VALNEVIK.Huxley.API.Services.Helpers.SendToAccountant;
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Packs the company file as a zip named after it, and the reports made for the accountant (the
    /// folder's Reports subfolder) as a zip of their own, both into the folder the file is sent from.
    /// </summary>
    public class SendToAccountantServiceHelper : ISendToAccountantServiceHelper
    {
        public const string ReportsFolderName = "Reports";
        private readonly CompanyFileDatabase _database;

        public SendToAccountantServiceHelper(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ISendToAccountantSettings GetNewSendToAccountantSettings()
        {
            return new Data.SendToAccountantSettings { MyeFileName = _database.FileName, ZipFileName = _database.FileName + " Reports.zip" };
        }

        public void CompressFiles(SendToAccountantOption informationRequired, string folder, string myeFileName, bool save)
        {
            if (save)
            {
                _database.Save();
            }
            var zipPath = Path.Combine(folder, myeFileName + ".zip");
            File.Delete(zipPath);
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(_database.FilePath, myeFileName + Path.GetExtension(_database.FilePath));
            }
        }

        /// <summary>Reports are kept in the Reports subfolder only when saving; otherwise they go once packed.</summary>
        public void CompressReports(string folder, string zipFileName, bool save)
        {
            var reports = Directory.CreateDirectory(Path.Combine(folder, ReportsFolderName));
            var zipPath = Path.Combine(folder, zipFileName);
            File.Delete(zipPath);
            ZipFile.CreateFromDirectory(reports.FullName, zipPath);
            if (!save)
            {
                reports.Delete(true);
            }
        }
    }
}
