/*
 * Extends the core company file licence with screen-facing details: file identity, activation and
 * confirmation, time left, the user limit and the read-only causes. TimeRemaining and
 * ActualTimeRemaining are separate TimeSpans, and IsReadOnly sits beside the finer ReadOnlyStatus,
 * UserSelectedReadOnly and CheckedInOutReadOnly members.
 */
namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The licence state of the open company file.</summary>
    public interface IUICompanyFileLicence : VALNEVIK.Huxley.API.Entities.Security.ICompanyFileLicence
    {
        bool IsTutorialFile { get; }
        System.Guid? DataFileGuid { get; }
        string SerialNumber { get; }
        bool IsActivated { get; }
        bool IsCompanyFileJustMigrated { get; }
        bool IsSampleFile { get; }
        System.TimeSpan TimeRemaining { get; }
        int MaxConcurrentUsers { get; }
        VALNEVIK.Huxley.API.Security.Licensing.ReadOnlyStatus ReadOnlyStatus { get; }
        bool UserSelectedReadOnly { get; }
        bool CheckedInOutReadOnly { get; }
        bool HasExceededTransactionsLimit { get; }
        bool RegistrationIsInactive { get; }
        bool CanBeConfirmed { get; }
        System.TimeSpan ActualTimeRemaining { get; }
        string DataFileId { get; }
        string ConfirmationCode { get; }
        bool IsReadOnly { get; }
        IUIProductProfile ProductProfile { get; }
    }
}
