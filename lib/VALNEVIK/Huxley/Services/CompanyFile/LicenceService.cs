using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Licensing;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.CompanyFile
{
    /// <summary>
    /// The licence of the company file. Serial number and product level of an unactivated file are
    /// kept in its settings; activating and moving to another serial number go to the activation
    /// server.
    /// </summary>
    public class LicenceService : ILicenceService
    {
        private readonly CompanyFileDatabase _database;

        public LicenceService(CompanyFileDatabase database)
        {
            _database = database;
        }

        private CompanySettings Settings => _database.Single<CompanySettings>();

        /// <summary>An unactivated file is reported, and a serial number must be 12 digits.</summary>
        public IEnumerable<IValidationResult> ValidateLicence()
        {
            var results = new List<IValidationResult>();
            var serial = Settings.SerialNumber ?? string.Empty;
            if (serial.Length > 0 && (serial.Length != 12 || !serial.All(char.IsDigit)))
            {
                results.Add(new ValidationResult(Severity.Error, nameof(CompanySettings.SerialNumber), "A serial number has 12 digits."));
            }
            if (!new CompanyFileLicence(Settings).IsActivated)
            {
                results.Add(new ValidationResult(Severity.Warning, nameof(CompanySettings.SerialNumber), "This company file is not activated."));
            }
            return results;
        }

        public VALNEVIK.Huxley.UI.API.Base.IUICompanyFileLicence GetCompanyFileLicence() => new CompanyFileLicence(Settings);

        public void UpdateLicence(string serialNumber)
        {
            Settings.SerialNumber = serialNumber;
            _database.Save();
        }

        public void UpdateLicence(ProductCode productLevel)
        {
            Settings.ProductCode = productLevel;
            _database.Save();
        }

        public void ChangeSerialNumber(string serialNumber)
        {
            LicenceServer.ChangeSerialNumber(Settings.SerialNumber, serialNumber, GetFingerPrint());
        }

        public void Activate(string serialNumber)
        {
            LicenceServer.Activate(serialNumber, GetFingerPrint());
        }

        public void ActivateWithLoken(string serialNumber, string loken)
        {
            LicenceServer.ActivateWithLoken(serialNumber, GetFingerPrint(), loken);
        }

        /// <summary>Confirming an activated file is the activation server's; a file it never activated can't be confirmed.</summary>
        /// <summary>Answers the file's licence once the licence server has confirmed it.</summary>
        public VALNEVIK.Huxley.API.Entities.Security.ICompanyFileLicence Confirm()
        {
            LicenceServer.Confirm(Settings.SerialNumber, GetFingerPrint(), Settings.ProductCode);
            return GetCompanyFileLicence();
        }

        public void Confirm(ProductCode productCode)
        {
            LicenceServer.Confirm(Settings.SerialNumber, GetFingerPrint(), productCode);
        }

        public void ConfirmWithLoken(string loken)
        {
            LicenceServer.ActivateWithLoken(Settings.SerialNumber, GetFingerPrint(), loken);
        }

        public void MakeFileReadOnly()
        {
            Settings.UserSelectedReadOnly = true;
            _database.Save();
        }

        /// <summary>The local copy of an online file is checked in: read-only until checked out.</summary>
        public void MakeFileCheckedInOutReadOnly()
        {
            Settings.CheckedInOutReadOnly = true;
            _database.Save();
        }

        /// <summary>The local copy of an online file is checked out, so it may be changed.</summary>
        public void MakeFileCheckedInOutReadWritable()
        {
            Settings.CheckedInOutReadOnly = false;
            _database.Save();
        }

        /// <summary>25 characters that identify this company file, read out when activating by phone.</summary>
        public string GetFingerPrint()
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(_database.FilePath + "|" + Settings.CompanyName));
                return BitConverter.ToString(hash).Replace("-", string.Empty).Substring(0, 25);
            }
        }
    }
}
