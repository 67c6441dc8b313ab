/*
 * Fetches online bank transactions on a worker thread and reports the outcome back through a
 * SynchronizationContext as events. Execute calls the bank feeds service repeatedly while the
 * service reports more data and no cancel has been requested, carrying the partially-held flag and
 * the new-feed counts forward into the last result. The posted callback sorts that result: a
 * translator error raises MessageBoxAlert then UpdateCancelled, a non-active entitlement raises
 * status-specific alerts followed by UpdateCancelled or UpdateSuccess, and anything else raises
 * UpdateSuccess. A thrown exception is posted back as UpdateFaulted and rethrown on the context's
 * thread unless a handler marks it handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public class BankFeedsUpdater
    {
        /// <summary>
        /// One state instance is built here and handed to every thread that Update starts, so each
        /// run writes its result or exception into the same object.
        /// </summary>
        private readonly BankFeedsUpdaterState _updaterState;
        /// <summary>
        /// Written by UpdateCancel and read by the loop in Execute on the worker thread; it is
        /// checked only between requests, so a request already in progress still completes.
        /// </summary>
        private bool _isThreadCancelled;

        /// <summary>
        /// The authentication token is not checked here; it is passed unchanged to every
        /// RetrieveOnlineTransactions call.
        /// </summary>
        public BankFeedsUpdater(IUIContext context, SynchronizationContext synchronizationContext, string authenticationToken)
        {
            if (context == null) { throw new ArgumentNullException("context"); }
            if (synchronizationContext == null) { throw new ArgumentNullException("synchronizationContext"); }

            _updaterState = new BankFeedsUpdaterState
            {
                SynchronizationContext = synchronizationContext,
                Context = context,
                AuthenticationToken = authenticationToken
            };
        }

        public void Update()
        {
            // Cleared first so that an UpdateCancel from an earlier run does not stop the new one
            // after its first request.
            _isThreadCancelled = false;

            // Each call starts a new thread running ExecuteUpdate with the shared state as its
            // argument.
            var thread = new Thread(ExecuteUpdate);
            thread.Start(_updaterState);
        }

        /// <summary>
        /// Only sets the flag; the current request still finishes, and the last result received
        /// still goes through the normal success handling.
        /// </summary>
        public void UpdateCancel()
        {
            _isThreadCancelled = true;
        }

        /// <summary>
        /// Runs on the worker thread; nothing here touches UI state directly, since all follow-up
        /// work is posted to the synchronization context.
        /// </summary>
        private void ExecuteUpdate(object state)
        {
            BankFeedsUpdaterState updaterState = (BankFeedsUpdaterState)state;

            try
            {
                updaterState.BankFeedRequestResult = Execute(updaterState.AuthenticationToken, updaterState.Context);
                // Post queues the callback asynchronously, so DoSuccessAction and every event
                // handler run on the context's thread rather than on the worker thread.
                updaterState.SynchronizationContext.Post(a =>
                {
                    var updater = (BankFeedsUpdaterState)a;
                    DoSuccessAction(updater);
                }, updaterState);
            }
            catch (Exception ex)
            {
                // Stored on the state so the posted callback can read it after the worker thread
                // has moved on.
                updaterState.Exception = ex;
                updaterState.SynchronizationContext.Post(a =>
                {
                    var updater = (BankFeedsUpdaterState)a;
                    var eventArgs = new UpdateFaultedEventArgs(updater.Exception);
                    OnUpdateFaulted(eventArgs);
                    // If no UpdateFaulted handler sets Handled, the exception is thrown inside the
                    // posted callback, so it surfaces on the context's thread rather than ending
                    // the worker thread.
                    if (!eventArgs.Handled)
                    {
                        throw updater.Exception;
                    }
                }, updaterState);
            }
        }

        /// <summary>
        /// Requests pages until MoreDataAvailable is false or a cancel is seen; the returned object
        /// is the last page's result with the accumulated flag and counts written into it.
        /// </summary>
        private IBankFeedRequestResult Execute(string authenticationToken, IUIContext context)
        {
            var service = context.CreateService<IBankFeedsService>();

            var isPartiallyHeld = false;
            Dictionary<int, int> previousNewFeedsInfo = null;
            IBankFeedRequestResult result = null;
            do
            {
                // From the second pass on, the previous result's values, already merged, are kept
                // before the next request replaces the result.
                if (result != null)
                {
                    // OR-accumulation means that once any page reports a partially held bank
                    // account field, the final result reports it too.
                    isPartiallyHeld |= result.BankAccountFieldPartiallyHeld;
                    previousNewFeedsInfo = result.NewFeedInfo;
                }

                result = service.RetrieveOnlineTransactions(authenticationToken);
                result.BankAccountFieldPartiallyHeld |= isPartiallyHeld;
                // The previous counts are already running totals, so the sums build up across
                // pages: page one {1:3}, then page two {1:2, 7:4} gives {1:5, 7:4}, and a third
                // page adds to that.
                result.NewFeedInfo = MergeNewFeedsInfo(result.NewFeedInfo, previousNewFeedsInfo);
            } while (result.MoreDataAvailable && !_isThreadCancelled);

            // Fields other than the partially-held flag and the new-feed info come only from the
            // last page, including when the loop stopped because of a cancel.
            return result;
        }

        /// <summary>
        /// Sums the counts of keys found in both dictionaries and adds keys found only in dict2.
        /// The result is dict1 modified in place; when either argument is null, the other is
        /// returned as the same instance, and null is returned when both are null.
        /// </summary>
        public static Dictionary<int, int> MergeNewFeedsInfo(Dictionary<int, int> dict1, Dictionary<int, int> dict2)
        {
            if (dict1 == null && dict2 == null) { return null; }
            if (dict1 == null) { return dict2; }
            if (dict2 == null) { return dict1; }

            // The keys are copied to a list so that dict1's values can be updated while looping.
            foreach (var key in dict1.Keys.ToList())
            {
                if (dict2.ContainsKey(key))
                {
                    dict1[key] += dict2[key];
                }
            }

            foreach (var key in dict2.Keys)
            {
                if (!dict1.ContainsKey(key))
                {
                    dict1.Add(key, dict2[key]);
                }
            }
            return dict1;
        }

        private void DoSuccessAction(BankFeedsUpdaterState bankFeedsUpdaterState)
        {
            // The translator result is checked first, so a failed request never reaches
            // entitlement handling even if it carries a non-active status.
            if (bankFeedsUpdaterState.BankFeedRequestResult.TranslatorResult != TranslatorResult.Success)
            {
                ProcessErrorCode(bankFeedsUpdaterState);
            }
            else if (bankFeedsUpdaterState.BankFeedRequestResult.EntitlementStatus != BankFeedEntitlementStatus.Active)
            {
                ProcessEntitlementStatus(bankFeedsUpdaterState);
            }
            else
            {
                OnUpdateSuccess(new UpdateSuccessEventArgs(bankFeedsUpdaterState.BankFeedRequestResult));
            }
        }

        /// <summary>
        /// The url starts as the regional support address and is replaced or cleared only for HTTP
        /// 500. Results not listed in the switch leave the message empty but still raise the alert.
        /// </summary>
        private void ProcessErrorCode(BankFeedsUpdaterState bankFeedsUpdaterState)
        {
            var caption = Languages.BankFeeds_FeedError_Title_CannotGet;
            var message = string.Empty;
            var url = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ? BankFeedsSettings.Default.VALNEVIKSupport_AU : BankFeedsSettings.Default.VALNEVIKSupport_NZ;
            var hyperLink = string.Empty;

            switch (bankFeedsUpdaterState.BankFeedRequestResult.TranslatorResult)
            {
                case TranslatorResult.ReturnCode400:
                case TranslatorResult.ReturnCode401:
                case TranslatorResult.ReturnCode403:
                case TranslatorResult.ReturnCode404:
                case TranslatorResult.CommunicationFailure:
                    message = Languages.BankFeeds_FeedError_Message_CannotUpdate;
                    break;

                case TranslatorResult.CdfGuidError:
                    message = Languages.BankFeeds_FeedError_Message_CdfGuidError;
                    break;

                case TranslatorResult.ReturnCode500:
                    message = Languages.BankFeeds_FeedError_Message_UnauthorisedUser;
                    url = string.Empty;
                    //because this C# code can't call the OAuth Revoke, this method will just reset the OAuthResult, so the user have a new token and folder guid on the next attempt.
                    bankFeedsUpdaterState.Context.SetOAuthResult(OAuthSettings.BankFeed.Resource, null);
                    break;

                case TranslatorResult.ErrorState:
                    message = Languages.BankFeeds_FeedError_Message_Generic;
                    break;

                case TranslatorResult.DeserialisationError:
                    message = Languages.BankFeeds_FeedError_Message_SystemError;
                    break;
            }

            // The local hyperLink fills the LaunchUrl argument and url fills HyperLink, following
            // the constructor's parameter order (caption, message, launchUrl, hyperLink).
            OnMessageBoxAlert(new MessageBoxAlertEventArgs(caption, message, hyperLink, url));
            // False means the caller is not asked to refresh its view after a failed request.
            OnUpdateCancelled(new UpdateCancelledEventArgs(false));
        }

        /// <summary>
        /// Every status ends in exactly one UpdateCancelled or UpdateSuccess. Arrears alerts but
        /// still reports success, so the retrieved data is used; Trialling cancels silently with a
        /// refresh; any status not listed cancels without a refresh or an alert.
        /// </summary>
        private void ProcessEntitlementStatus(BankFeedsUpdaterState bankFeedsUpdaterState)
        {
            var caption = string.Empty;
            var message = string.Empty;
            var url = string.Empty;
            var hyperLink = string.Empty;

            switch (bankFeedsUpdaterState.BankFeedRequestResult.EntitlementStatus)
            {
                case BankFeedEntitlementStatus.Trialling: // proceed without displaying the alert
                    OnUpdateCancelled(new UpdateCancelledEventArgs(true));
                    return;

                case BankFeedEntitlementStatus.Arrears:
                    caption = Languages.BankFeeds_EntitlementStatus_Title_Arrears;
                    message = Languages.BankFeeds_EntitlementStatus_Message_Arrears;
                    url = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ? BankFeedsSettings.Default.UpdateSubsciption_AU : BankFeedsSettings.Default.UpdateSubsciption_NZ;
                    // The configured subscription URL is used as a format string, with the licence
                    // serial number and data file GUID as arguments; the formatted link is passed
                    // as LaunchUrl.
                    hyperLink = String.Format(url, bankFeedsUpdaterState.Context.CompanyLicence.SerialNumber, bankFeedsUpdaterState.Context.CompanyLicence.DataFileGuid);
                    OnMessageBoxAlert(new MessageBoxAlertEventArgs(caption, message, hyperLink, string.Empty));
                    OnUpdateSuccess(new UpdateSuccessEventArgs(bankFeedsUpdaterState.BankFeedRequestResult));
                    return;

                case BankFeedEntitlementStatus.Suspended:
                    caption = Languages.BankFeeds_Status_Title_CannotUpdate;
                    // Australian users get a message formatted with the regional sales number and
                    // no support URL; other regions get a fixed message and the NZ support URL.
                    message = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ?
                        String.Format(Languages.BankFeeds_EntitlementStatus_Message_Suspended_AU, GetSalesPhoneNumberByComplianceRegion(bankFeedsUpdaterState.Context.ComplianceRegion)) :
                        Languages.BankFeeds_EntitlementStatus_Message_Suspended_NZ;
                    url = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ? string.Empty : BankFeedsSettings.Default.VALNEVIKSupport_NZ;
                    OnMessageBoxAlert(new MessageBoxAlertEventArgs(caption, message, string.Empty, url));
                    OnUpdateCancelled(new UpdateCancelledEventArgs(true));
                    return;

                case BankFeedEntitlementStatus.ExpiredTrial:
                    caption = Languages.BankFeeds_Status_Title_CannotUpdate;
                    message = Languages.BankFeeds_EntitlementStatus_Message_Expired;
                    url = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ? BankFeedsSettings.Default.PurchaseNewSubscription_AU : BankFeedsSettings.Default.PurchaseNewSubscription_NZ;
                    // Expired trials and cancelled subscriptions both point at the regional
                    // purchase page, formatted with the same licence arguments as in the arrears
                    // case.
                    hyperLink = String.Format(url, bankFeedsUpdaterState.Context.CompanyLicence.SerialNumber, bankFeedsUpdaterState.Context.CompanyLicence.DataFileGuid);
                    OnMessageBoxAlert(new MessageBoxAlertEventArgs(caption, message, hyperLink, string.Empty));
                    OnUpdateCancelled(new UpdateCancelledEventArgs(true));
                    return;

                case BankFeedEntitlementStatus.Cancelled:
                    caption = Languages.BankFeeds_Status_Title_CannotUpdate;
                    message = Languages.BankFeeds_EntitlementStatus_Message_Cancelled;
                    url = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ? BankFeedsSettings.Default.PurchaseNewSubscription_AU : BankFeedsSettings.Default.PurchaseNewSubscription_NZ;
                    hyperLink = String.Format(url, bankFeedsUpdaterState.Context.CompanyLicence.SerialNumber, bankFeedsUpdaterState.Context.CompanyLicence.DataFileGuid);
                    OnMessageBoxAlert(new MessageBoxAlertEventArgs(caption, message, hyperLink, string.Empty));
                    OnUpdateCancelled(new UpdateCancelledEventArgs(true));
                    return;

                case BankFeedEntitlementStatus.Unknown:
                    caption = Languages.BankFeeds_Status_Title_CannotUpdate;
                    message = (bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia) ?
                        String.Format(Languages.BankFeeds_EntitlementStatus_Message_Unknown_AU, GetSalesPhoneNumberByComplianceRegion(bankFeedsUpdaterState.Context.ComplianceRegion)) :
                        Languages.BankFeeds_EntitlementStatus_Message_Unknown_NZ;
                    url = bankFeedsUpdaterState.Context.ComplianceRegion == ComplianceRegion.Australia ? string.Empty : BankFeedsSettings.Default.VALNEVIKSupport_NZ;
                    OnMessageBoxAlert(new MessageBoxAlertEventArgs(caption, message, hyperLink, url));
                    OnUpdateCancelled(new UpdateCancelledEventArgs(true));
                    return;

                default:
                    OnUpdateCancelled(new UpdateCancelledEventArgs(false));
                    return;
            }
        }

        private static string GetSalesPhoneNumberByComplianceRegion(ComplianceRegion complianceRegion)
        {
            return complianceRegion == ComplianceRegion.Australia
                ? Languages.Enum_Sales_Number_AU
                : Languages.Enum_Sales_Number_NZ;
        }

        /// <summary>
        /// Like the other three events, it is raised synchronously inside the posted callback and
        /// does nothing when no handler is attached.
        /// </summary>
        public event EventHandler<UpdateSuccessEventArgs> UpdateSuccess;
        protected virtual void OnUpdateSuccess(UpdateSuccessEventArgs e)
        {
            if (UpdateSuccess != null)
            {
                UpdateSuccess(this, e);
            }
        }

        /// <summary>
        /// Handlers must set Handled to true to stop ExecuteUpdate from rethrowing the exception on
        /// the context's thread.
        /// </summary>
        public event EventHandler<UpdateFaultedEventArgs> UpdateFaulted;
        protected virtual void OnUpdateFaulted(UpdateFaultedEventArgs e)
        {
            if (UpdateFaulted != null)
            {
                UpdateFaulted(this, e);
            }
        }

        public event EventHandler<UpdateCancelledEventArgs> UpdateCancelled;
        protected virtual void OnUpdateCancelled(UpdateCancelledEventArgs e)
        {
            if (UpdateCancelled != null)
            {
                UpdateCancelled(this, e);
            }
        }

        public event EventHandler<MessageBoxAlertEventArgs> MessageBoxAlert;
        protected virtual void OnMessageBoxAlert(MessageBoxAlertEventArgs e)
        {
            if (MessageBoxAlert != null)
            {
                MessageBoxAlert(this, e);
            }
        }

        /// <summary>
        /// Carries the inputs to the worker thread and its result or exception back to the posted
        /// callback.
        /// </summary>
        private class BankFeedsUpdaterState
        {
            public SynchronizationContext SynchronizationContext { get; set; }
            public IUIContext Context { get; set; }
            public string AuthenticationToken { get; set; }
            public IBankFeedRequestResult BankFeedRequestResult { get; set; }
            public Exception Exception { get; set; }
        }

        public class UpdateSuccessEventArgs : EventArgs
        {
            public UpdateSuccessEventArgs(IBankFeedRequestResult bankFeedRequestResult)
            {
                BankFeedRequestResult = bankFeedRequestResult;
            }

            public IBankFeedRequestResult BankFeedRequestResult { get; private set; }
        }

        public class UpdateCancelledEventArgs : EventArgs
        {
            public UpdateCancelledEventArgs(bool isRequireRefreshView)
            {
                IsRequireRefreshView = isRequireRefreshView;
            }

            /// <summary>
            /// True when the caller should refresh its view even though the update did not report
            /// success.
            /// </summary>
            public bool IsRequireRefreshView { get; private set; }
        }

        public class UpdateFaultedEventArgs : EventArgs
        {
            public UpdateFaultedEventArgs(Exception exception)
            {
                Exception = exception;
                // Starts false, so the exception is rethrown unless some handler explicitly sets
                // it.
                Handled = false;
            }

            public bool Handled { get; set; }
            public Exception Exception { get; private set; }
        }

        public class MessageBoxAlertEventArgs : EventArgs
        {
            public MessageBoxAlertEventArgs(string caption, string message, string launchUrl, string hyperLink)
            {
                Caption = caption;
                Message = message;
                LaunchUrl = launchUrl;
                HyperLink = hyperLink;
            }

            public string Caption { get; private set; }
            public string Message { get; private set; }
            public string LaunchUrl { get; private set; }
            public string HyperLink { get; private set; }
        }
    }
}
