using System;
using VALNEVIK.Huxley.Utilities.ServiceContext;

namespace VALNEVIK.Huxley.Services.Core
{
    /// <summary>
    /// A file opened online is reached through the program's online session: its connection carries that
    /// session and the company file user who signed in to the file (with whom its local copy is signed in to).
    /// </summary>
    public partial class CompanyFileDatabase : ICloudContext
    {
        private static ICloudContext Session => CloudContext.Current;

        public string HuxleyVersion => Session.HuxleyVersion;

        public string LoggedInMyUsername { get => Session.LoggedInMyUsername; set => Session.LoggedInMyUsername = value; }

        public string MyUsername { get => Session.MyUsername; set => Session.MyUsername = value; }

        public string MyPassword { get => Session.MyPassword; set => Session.MyPassword = value; }

        public Guid? MyUserId { get => Session.MyUserId; set => Session.MyUserId = value; }

        public Guid[] MissingCompanyFiles { get => Session.MissingCompanyFiles; set => Session.MissingCompanyFiles = value; }

        public Guid[] UnavailableCompanyFiles { get => Session.UnavailableCompanyFiles; set => Session.UnavailableCompanyFiles = value; }

        public string CompanyFileUsername { get; set; }

        public string CompanyFilePassword { get; set; }

        public string ApplicationLicenceXml => Session.ApplicationLicenceXml;

        public void CloudSignOut() => Session.CloudSignOut();

        /// <summary>A user signed in to a file opened online: the online service is told, and the connection keeps the name and password (its local copy is signed in with them).</summary>
        public void SignedIn(string userName, string password)
        {
            if (OnlineId.HasValue)
            {
                Collaboration.Services.OnlineCompanyFileStore.SignedIn(OnlineId.Value, userName);
                CompanyFileUsername = userName;
                CompanyFilePassword = password;
            }
        }
    }
}
