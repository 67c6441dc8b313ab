/*
 * Holds the choices made while creating a new company file and passes each one straight through to
 * the wrapped settings, reporting every change under its own name. Setting the company name has
 * follow-on effects: the database name is derived from it, and CompanyNameChanged is raised. The
 * serial number check result is the one value held on the wrapper itself rather than on the
 * settings.
 */
using System;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant
{
    public class UINewCompanyFileSettings : UIObject<INewCompanyFileSettings>
    {
        /// <summary>
        /// Kept on the wrapper, so setting it never touches the wrapped settings.
        /// </summary>
        private SerialNumberValidationResult _serialNumberValidationResult;

        public UINewCompanyFileSettings() { }

        public UINewCompanyFileSettings(INewCompanyFileSettings settings) : base(settings) { }

        /// <summary>Raised when the company name changed, after the database name followed it.</summary>
        public event Action<CompanyNameChangedEventArgs> CompanyNameChanged;

        public string CompanyName
        {
            get => BusinessObject.CompanyName;
            set
            {
                BusinessObject.CompanyName = value;
                OnPropertyChanged(nameof(CompanyName));
                // Derives the database name by removing every character that is not a word
                // character (letters, digits, underscore): "Smith & Sons Pty. Ltd" becomes
                // "SmithSonsPtyLtd", and a null name gives an empty one. It goes through the
                // DatabaseName setter, so that change is reported too, and any database name typed
                // earlier is replaced.
                DatabaseName = Regex.Replace(value ?? "", @"[^\w]", "");
                // Carries the value as set, not the stripped database name.
                CompanyNameChanged?.Invoke(new CompanyNameChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Can be set on its own, but the next company name change overwrites it.
        /// </summary>
        public string DatabaseName
        {
            get => BusinessObject.DatabaseName;
            set { BusinessObject.DatabaseName = value; OnPropertyChanged(nameof(DatabaseName)); }
        }

        public string Folder
        {
            get => BusinessObject.Folder;
            set { BusinessObject.Folder = value; OnPropertyChanged(nameof(Folder)); }
        }

        public ComplianceRegion Country
        {
            get => BusinessObject.Country;
            set { BusinessObject.Country = value; OnPropertyChanged(nameof(Country)); }
        }

        public int ProductCode
        {
            get => BusinessObject.ProductCode;
            set { BusinessObject.ProductCode = value; OnPropertyChanged(nameof(ProductCode)); }
        }

        public short CurrentFinancialYear
        {
            get => BusinessObject.CurrentFinancialYear;
            set { BusinessObject.CurrentFinancialYear = value; OnPropertyChanged(nameof(CurrentFinancialYear)); }
        }

        public int LastFinancialMonth
        {
            get => BusinessObject.LastFinancialMonth;
            set { BusinessObject.LastFinancialMonth = value; OnPropertyChanged(nameof(LastFinancialMonth)); }
        }

        public int MonthToConvert
        {
            get => BusinessObject.MonthToConvert;
            set { BusinessObject.MonthToConvert = value; OnPropertyChanged(nameof(MonthToConvert)); }
        }

        public CompanyFileLocation FileLocation
        {
            get => BusinessObject.FileLocation;
            set { BusinessObject.FileLocation = value; OnPropertyChanged(nameof(FileLocation)); }
        }

        public int AccountsListType
        {
            get => BusinessObject.AccountsListType;
            set { BusinessObject.AccountsListType = value; OnPropertyChanged(nameof(AccountsListType)); }
        }

        public bool UseProvidedAccountList
        {
            get => BusinessObject.UseProvidedAccountList;
            set { BusinessObject.UseProvidedAccountList = value; OnPropertyChanged(nameof(UseProvidedAccountList)); }
        }

        public string SerialNumber
        {
            get => BusinessObject.SerialNumber;
            set { BusinessObject.SerialNumber = value; OnPropertyChanged(nameof(SerialNumber)); }
        }

        public string ServerName
        {
            get => BusinessObject.ServerName;
            set { BusinessObject.ServerName = value; OnPropertyChanged(nameof(ServerName)); }
        }

        public int ServerLocatorPort
        {
            get => BusinessObject.ServerLocatorPort;
            set { BusinessObject.ServerLocatorPort = value; OnPropertyChanged(nameof(ServerLocatorPort)); }
        }

        /// <summary>A file on this computer rather than one made through a library server.</summary>
        public bool IsLocalFileLocation => string.IsNullOrEmpty(ServerName);

        public SerialNumberValidationResult SerialNumberValidationResult
        {
            get => _serialNumberValidationResult;
            set { _serialNumberValidationResult = value; OnPropertyChanged(nameof(SerialNumberValidationResult)); }
        }
    }
}
