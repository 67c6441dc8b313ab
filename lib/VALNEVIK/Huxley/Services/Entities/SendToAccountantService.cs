using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Sends the packed company file (packed where the screen's action keeps it) to the accountant's online portal under the company's entity id
    /// there, which is made and kept in the company settings the first time it is needed.
    /// </summary>
    public class SendToAccountantService : ISendToAccountantService
    {
        private readonly CompanyFileDatabase _database;

        public SendToAccountantService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public event SendToAccountantProgress SendToAccountantProgress;

        public void SendToAccountant(SendToAccountantAction action, SendToAccountantOption informationRequired, int selectedFY, int startReportingMonth, int endReportingMonth,
            bool is13Period, int accountantCardId, IBASLinkOptions basLinkOptions, int totalBASCount, bool isBasGenerated, string myeFileName)
        {
            SendToAccountantProgress?.Invoke(this, new PercentCompleteEventArgs(0));
            CheckAndGenerateAoEntityId();
            // The file is packed where the screen's action keeps it: the AOLink folder in the user's documents, or the temporary folder to e-mail it.
            var folder = action == SendToAccountantAction.Email ? System.IO.Path.GetTempPath() : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AOLink");
            new AccountantPortalClient().Send(_database.Single<CompanySettings>().AOEntityId, accountantCardId, System.IO.Path.Combine(folder, myeFileName + ".zip"));
            SendToAccountantProgress?.Invoke(this, new PercentCompleteEventArgs(100));
        }

        public bool CheckAndGenerateAoEntityId()
        {
            var settings = _database.Single<CompanySettings>();
            if (!string.IsNullOrEmpty(settings.AOEntityId))
            {
                return false;
            }
            settings.AOEntityId = Guid.NewGuid().ToString();
            _database.Save();
            return true;
        }

        /// <summary>A date is valid when it is not before the earliest date the file still holds (its conversion date, or its purge date when later).</summary>
        public bool CheckFinancialDateValidation(DateTime? sectionDate)
        {
            var settings = _database.Single<CompanySettings>();
            var earliest = settings.PurgeDate > settings.ConvertDate ? settings.PurgeDate.Value : settings.ConvertDate;
            return sectionDate.HasValue && sectionDate.Value.Date >= earliest.Date;
        }
    }
}
