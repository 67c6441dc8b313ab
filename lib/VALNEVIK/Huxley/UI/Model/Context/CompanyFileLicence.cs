using VALNEVIK.Huxley.API.Security.Licensing;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The licence state of an open company file. The program makes no tutorial files, so no file
    /// is one; its licence state is not read from the file, so no stored value can change a licence check.
    /// </summary>
    public class CompanyFileLicence : IUICompanyFileLicence
    {
        private readonly CompanySettings _settings;

        public CompanyFileLicence(CompanySettings settings = null, string serialNumber = null)
        {
            _settings = settings;
            SerialNumber = serialNumber;
        }

        public bool IsTutorialFile => false;
        /// <summary>The file's own id, kept in the file (per-file settings are keyed by it).</summary>
        public System.Guid? DataFileGuid => _settings?.CompanyFileId;

        /// <summary>The serial number the licence service kept for the file (as the file was opened with); only activation, which is refused, would make it an activated one.</summary>
        public string SerialNumber { get; }

        /// <summary>Only the activation server can activate a file, and it refuses every file; nothing stored changes that.</summary>
        public bool IsActivated => false;

        public bool IsCompanyFileJustMigrated => false;

        public bool IsSampleFile => false;

        /// <summary>The trial is granted by the activation server too, so an unactivated file has none left.</summary>
        public System.TimeSpan TimeRemaining => System.TimeSpan.Zero;

        /// <summary>Extra workstations come with an activated licence; an unactivated file has one.</summary>
        public int MaxConcurrentUsers => 1;

        /// <summary>A user may choose to keep the file read-only; that choice only ever restricts.</summary>
        public bool UserSelectedReadOnly => _settings != null && _settings.UserSelectedReadOnly;

        public ReadOnlyStatus ReadOnlyStatus => UserSelectedReadOnly ? ReadOnlyStatus.MadeReadOnly : ReadOnlyStatus.None;

        /// <summary>A local copy of an online file is read-only once checked in, until it is checked out again.</summary>
        public bool CheckedInOutReadOnly => _settings != null && _settings.CheckedInOutReadOnly;

        /// <summary>Transaction limits belong to sample and tutorial files, and the program makes neither.</summary>
        public bool HasExceededTransactionsLimit => false;

        /// <summary>A registration is made by the activation server when it activates a file, so an unactivated file has none that could lapse.</summary>
        public bool RegistrationIsInactive => false;

        /// <summary>Only an activated file can be confirmed.</summary>
        public bool CanBeConfirmed => IsActivated;

        public System.TimeSpan ActualTimeRemaining => TimeRemaining;

        /// <summary>Ids and codes are given by the activation server to the files it activates; none here.</summary>
        public string DataFileId => null;

        public string ConfirmationCode => null;

        public bool IsReadOnly => ReadOnlyStatus != ReadOnlyStatus.None;

        public IUIProductProfile ProductProfile => _settings;
    }
}
