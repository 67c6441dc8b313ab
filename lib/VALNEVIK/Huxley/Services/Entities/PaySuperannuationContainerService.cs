using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The company file's registration with the online super payment service.</summary>
    public class PaySuperannuationContainerService : IPaySuperannuationContainerService
    {
        private readonly CompanyFileDatabase _database;

        public PaySuperannuationContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>Asks the super service how the file is registered and keeps the answer in the company settings.</summary>
        public LiveSuperServiceRegisterStatus CheckAndUpdateLiveSuperRegistrationStatus()
        {
            var settings = _database.Single<CompanySettings>();
            var service = new MSuperService(new UIConfig().LiveSuperBrowserUrl, _database.Application.Version) { CdfId = _database.Licence.DataFileGuid };
            settings.SuperStatus = service.GetRegistrationStatus();
            _database.Save();
            return settings.SuperStatus;
        }

        /// <summary>Sends the code the bank sent to the super service, signed in with the token, and gives back its answer.</summary>
        public IVerifyBankAccount VerifyBankAccount(IVerifyBankAccount verifyBankAccount)
        {
            var service = new MSuperService(new UIConfig().LiveSuperBrowserUrl, _database.Application.Version) { CdfId = _database.Licence.DataFileGuid, AuthenticationToken = verifyBankAccount.Token };
            verifyBankAccount.Status = service.VerifyBankAccount(verifyBankAccount.Code);
            return verifyBankAccount;
        }
    }
}
