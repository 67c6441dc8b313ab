namespace VALNEVIK.Huxley.API
{
    /// <summary>The known causes of an application exception.</summary>
    public enum ExceptionCodes
    {
        Unknown,
        DailyUpkeepRequired,
        LicenceActivationFailedLokenFileCanNotBeRead,
        LicenceActivationRefused,
        LoginOrPasswordIncorrect,
        NOT_CURRENT_PASSWORD,
        SERVICE_ACCESS_DENIED,
        USER_INACTIVE,
        USERNAME_OR_PASSWORD_INVALID,
        UserNotKnown,
        UnrecognizedDefaultAccountType
    }
}
