/*
 * The service context for the online services: who is signed in, the stored sign-in and company
 * file credentials, which company files are missing or unavailable, and signing out.
 */
using System;

namespace VALNEVIK.Huxley.Utilities.ServiceContext
{
    /// <summary>The signed-in state of the online services.</summary>
    public interface ICloudContext : IServiceContext
    {
        string LoggedInMyUsername { get; set; }
        string MyUsername { get; set; }
        string MyPassword { get; set; }
        Guid? MyUserId { get; set; }
        Guid[] MissingCompanyFiles { get; set; }
        Guid[] UnavailableCompanyFiles { get; set; }
        string HuxleyVersion { get; }
        string CompanyFilePassword { get; set; }
        string CompanyFileUsername { get; set; }
        string ApplicationLicenceXml { get; }
        void CloudSignOut();
    }
}
