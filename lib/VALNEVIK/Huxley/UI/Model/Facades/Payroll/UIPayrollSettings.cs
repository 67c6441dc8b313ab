using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>The payroll settings on the general payroll information screen.</summary>
    public class UIPayrollSettings : UIEntity<IPayrollSettings>
    {
        private bool _hasFairWorkInformationStatementSetting;
        private string _esoOptionsSettings;

        public UIPayrollSettings()
        {
        }

        public UIPayrollSettings(IPayrollSettings settings) : base(settings)
        {
        }

        public int CurrentYear
        {
            get => BusinessObject.CurrentYear;
            set { BusinessObject.CurrentYear = value; OnPropertyChanged(nameof(CurrentYear)); }
        }

        public int? DefaultSuperannuationFundId
        {
            get => BusinessObject.DefaultSuperannuationFundId;
            set { BusinessObject.DefaultSuperannuationFundId = value; OnPropertyChanged(nameof(DefaultSuperannuationFundId)); }
        }

        /// <summary>Whether new employees are sent the Fair Work information statement (kept by the online onboarding service).</summary>
        public bool HasFairWorkInformationStatementSetting
        {
            get => _hasFairWorkInformationStatementSetting;
            set { _hasFairWorkInformationStatementSetting = value; OnPropertyChanged(nameof(HasFairWorkInformationStatementSetting)); }
        }

        /// <summary>When employees are invited to onboard themselves (kept by the online onboarding service).</summary>
        public string EsoOptionsSettings
        {
            get => _esoOptionsSettings;
            set { _esoOptionsSettings = value; OnPropertyChanged(nameof(EsoOptionsSettings)); }
        }
    }
}
