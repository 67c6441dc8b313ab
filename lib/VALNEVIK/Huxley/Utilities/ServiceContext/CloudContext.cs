using System;

namespace VALNEVIK.Huxley.Utilities.ServiceContext
{
    /// <summary>The session's state with the online services; signing out clears it.</summary>
    public class CloudContext : ICloudContext
    {
        /// <summary>The program's one session with the online services, which every screen's context and the application share.</summary>
        public static ICloudContext Current { get; } = new CloudContext();

        public string HuxleyVersion => typeof(CloudContext).Assembly.GetName().Version.ToString();
        public string LoggedInMyUsername { get; set; }
        public string MyUsername { get; set; }
        public string MyPassword { get; set; }
        public Guid? MyUserId { get; set; }
        public Guid[] MissingCompanyFiles { get; set; }
        public Guid[] UnavailableCompanyFiles { get; set; }
        public string CompanyFilePassword { get; set; }
        public string CompanyFileUsername { get; set; }
        /// <summary>The program's licence as the online service reads it; this program holds none.</summary>
        public string ApplicationLicenceXml => null;

        public void CloudSignOut()
        {
            LoggedInMyUsername = null;
            MyUsername = null;
            MyPassword = null;
            MyUserId = Guid.Empty;
            MissingCompanyFiles = null;
            UnavailableCompanyFiles = null;
            CompanyFilePassword = null;
            CompanyFileUsername = null;
        }
    }
}
