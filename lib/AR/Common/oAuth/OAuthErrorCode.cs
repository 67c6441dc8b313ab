namespace AR.Common.oAuth
{
    /// <summary>Why a sign-in with the identity provider failed, or Success.</summary>
    public enum OAuthErrorCode
    {
        Unknown,
        Success,
        OtherAccountsLoginAttempted,
        AUTHENTICATION,
        ACCOUNT_PROBLEM,
        TOKEN_FAILURE,
        AuthorisationExceptionNetworking,
        WebExceptionWebException,
        DeactivateUserServiceFault,
        InvalidUserCredentials,
        PasswordExpired,
        None = Success
    }
}
