/*
 * Outcomes a sign-in can report. Unknown comes first, so it is the value an unassigned LoginResult
 * holds.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Users
{
    /// <summary>How a sign-in to a company file ended.</summary>
    public enum LoginResult
    {
        Unknown,
        LoginSuccessful,
        UserCreatedSuccessfully,
        UserAccountCreationFailed,
        UserOrPasswordIncorrect,
        UserLocked,
        UserDoesNotHaveAccessToCompanyFile,
        CompanyFileNotFound,
        CompanyFileNotAvailableToUser,
        CompanyFileRestoring,
        CompanyFileInBackup,
        CompanyFileIsUpgrading,
        CompanyFileIsMaintenance,
        CompanyFileLockedByVersionMismatch,
        FailedToAuthenticateUserWithMyValnevik,
        AzureDataCenterOffline,
        /// <summary>
        /// Members are numbered by position, so inserting one shifts every later value wherever the
        /// numbers are stored.
        /// </summary>
        ApplicationTooOld,
        CommunicationException,
        Timeout
    }
}
