/*
 * Contract for the bank feed approve-all flow: it collects errors, counts records, exposes success
 * and error callbacks, and gives generic error message and title text.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public interface IBankFeedApproveAllHandler

    {
        void AgregateErrorException(Exception exception);
        void AggregateUIThread();
        int TotalRecordCounter { get; set; }
        Action BankFeedApprovalAllSucessHandler { get; set; }
        Action<string, string> ErrorExceptionHandler { get; set; }
        string GenericApproveAllErrorMessage { get; }
        string GenericApproveAllErrorTitle { get; }
    }
}
