/*
 * Counts how each record in an approve-all run ends and fires the completion callbacks once every
 * expected record has reported. Callers set TotalRecordCounter and the handlers, then call
 * AggregateUIThread for each success or AgregateErrorException for each failure. Both of those
 * feed ApproveAllRecordSucessFullyProcessed, which checks the total under a lock.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    using System;

    public class BankFeedApproveAllHandler : IBankFeedApproveAllHandler
    {
        private int _processedCounter;

        private int _proceededWithErrorCounter;

        private object approvalUILock = new object();

        public Action<string, string> ErrorExceptionHandler { get; set; }

        public Action BankFeedApprovalAllSucessHandler { get; set; }

        public int TotalRecordCounter { get; set; }

        public string GenericApproveAllErrorMessage
        {
            get { return Resources.Languages.BankFeeds_MatchTransaction_ApproveAllExceptionErrorMessage; }
        }

        public string GenericApproveAllErrorTitle
        {
            get { return Resources.Languages.BankFeeds_MatchTransaction_ApproveAllExceptionErrorTitle; }
        }

        public void CleanUp()
        {
            this.ErrorExceptionHandler = null;
            this._processedCounter = 0;
            this._proceededWithErrorCounter = 0;
            this.TotalRecordCounter = 0;
        }

        public void AgregateErrorException(Exception exception)
        {
            this._proceededWithErrorCounter++;
            this.ApproveAllRecordSucessFullyProcessed();
        }

        public void AggregateUIThread()
        {
            this._processedCounter++;
            this.ApproveAllRecordSucessFullyProcessed();
        }

        public void ApproveAllRecordSucessFullyProcessed()
        {
            lock (this.approvalUILock)
            {
                // Example: with TotalRecordCounter 3, two successes and one error make the third
                // call see 2 + 1 >= 3. The error handler then runs once with the generic message
                // and title, the state resets and the success handler runs. A total of 0 completes
                // on the first report.
                if (this._processedCounter + this._proceededWithErrorCounter >= this.TotalRecordCounter)
                {
                    if (this._proceededWithErrorCounter > 0)
                    {
                        this.ErrorExceptionHandler.Invoke(this.GenericApproveAllErrorMessage, this.GenericApproveAllErrorTitle);
                    }

                    // The reset comes before the success callback, and CleanUp leaves that
                    // callback in place.
                    this.CleanUp();

                    if (this.BankFeedApprovalAllSucessHandler != null)
                    {
                        this.BankFeedApprovalAllSucessHandler.Invoke();
                    }
                }
            }
        }
    }
}
