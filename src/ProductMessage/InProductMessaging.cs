/*
 * Fetches announcements from the message server in the background and shows them in the in-product
 * messaging view on the UI thread. Announce asks for messages and keeps the first message for each
 * trigger text in a static list shared by all instances. It then shows the company-file-open
 * message at once. ShowAvailableProductMessagesForAction later pulls the message that matches a
 * view and action, and each pulled message leaves the list. MessageViewed reports a message as
 * seen or ignored. AnnounceMigration checks that a guide page can be reached, shows it or a
 * warning, and may then clear a company property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Services;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Http;

// ReSharper disable once CheckNamespace
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class InProductMessaging
    {
        private readonly IUIContext _context;
        private readonly IProductMessageLogger _logger;

        /// <summary>
        /// Shared by all instances. SetTriggerMessages replaces it on each fetch and PullMessage
        /// removes from it. It stays null until the first fetch, and until then PullMessage returns
        /// nothing.
        /// </summary>
        private static List<IProductMessage> _triggerMessageListInstance;

        /// <summary>
        /// Joined with a view type to form trigger text, so Activity with Open gives
        /// "Activity.Open".
        /// </summary>
        public enum TriggerAction
        {
            Open,
            Close
        }

        public InProductMessaging(IUIContext context) : this(context, new ProductMessageLogger())
        {
        }

        /// <summary>
        /// Lets a logger other than ProductMessageLogger be supplied.
        /// </summary>
        internal InProductMessaging(IUIContext context, IProductMessageLogger logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Builds a Get request for the active company file and ties the fetch to that file's
        /// cancellation token, so cancelling it stops the continuation from showing anything.
        /// </summary>
        public Task Announce(UpdateType updateType)
        {
            return Announce(new ProductMessageRequest(_context.Presenter.ActiveCompanyFile, updateType, _context),
                _context.Presenter.ActiveCompanyFile.CancellationTokenSource.Token);
        }

        /// <summary>
        /// This method checks for a URL that helps to provide information for users that 
        /// are trying to move over from legacy accounting (before the V19 release) to an
        /// accounting version after (inclusive) V19
        /// </summary>
        /// <param name="service">Interface to CompanyPropertyService</param>
        /// <param name="companyPropertyBool">Entity to access the CompanyPropertyResource</param>
        public void AnnounceMigration(ICompanyPropertyService service, ICompanyPropertyBool companyPropertyBool)
        {
            // The reachability test runs on a worker thread. The continuation is scheduled on the
            // synchronization context that is current here, so this must be called from a thread
            // that has one, such as the UI thread.
            var PostV19UpgradeGuideUrl = new Uri("https://info.vendor.example/anz/ipm/post-upgrade-tasks");

            Task.Factory.StartNew(() =>
                new HttpClient(PostV19UpgradeGuideUrl).TestGetRequest(30000))
                .ContinueWith(task =>
                {
                    // A failed test is only logged: no dialog is shown and the property is left
                    // unchanged.
                    if (task.Exception != null)
                    {
                        _logger.Log(task.Exception);
                    }
                    else
                    {
                        bool dontShowAgain = false;

                        if (task.Result) // can connect to the website
                        {
                            // A LocalMessageEntity lets the notification controller write the
                            // user's don't-show-again choice back onto this same object, and the
                            // flag is read after the dialog call returns.
                            var productMessageEntity = new LocalMessageEntity{ AnnouncementUrl = PostV19UpgradeGuideUrl, ContentId = "V19 Migration Message" };
                            _context.Presenter.ShowUIViewDialog(UIViewType.InProductMessaging, new EntityInfo(typeof(ProductMessageEntity), "V19 Migration Message", productMessageEntity));
                            dontShowAgain = productMessageEntity.DontShowAgain;
                        }
                        else
                        {
                            // show warning message and official guide URL
                            MessageBoxAlert.Show(MessageBoxAlertType.Warning,
                                Languages.V19Migration_CantConnectToPostV19MigrationUrl,
                                Languages.V19Migration_CantConnectToPostV19MigrationUrl_Title,
                                MessageBoxAlertButtons.OK, null, Languages.BaseUIViewForm_ButtonTextClose, null, null,
                                new List<Action> { () => Process.Start("http://help.vendor.example/wiki/x/boFW") },
                                null, false, true);
                        }

                        // The warning path leaves dontShowAgain false, so the property is cleared
                        // only when the user opted out in the dialog.
                        if (!dontShowAgain) { return; }

                        // update the property if user isn't interested in the notification
                        companyPropertyBool.Value = false;
                        // Persists the cleared flag through the supplied service.
                        service.UpdateProperty(companyPropertyBool);
                    }
                }
                , CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Builds a Seen request and reports the message. Any exception, including one thrown while
        /// building the request, is logged and gives null, which the notification controller treats
        /// as a failure.
        /// </summary>
        public SeenResponse MessageViewed(IProductMessage message, bool ignore = false)
        {
            try
            {
                var request = new ProductMessageRequest(_context.Presenter.ActiveCompanyFile, UpdateType.Unsupported, _context,
                    ProductMessageRequest.RequestType.Seen);
                return MessageViewed(message, ignore, request);
            }
            catch (Exception exception)
            {
                _logger.Log(exception);
                return null;
            }
        }

        /// <summary>
        /// Takes a prepared request, so any IProductMessageRequest can be passed in.
        /// </summary>
        internal SeenResponse MessageViewed(IProductMessage message, bool ignore, IProductMessageRequest request)
        {
            return request.Seen(message, ignore);
        }

        // The `request` parameter is only for unit testing
        internal Task Announce(IProductMessageRequest request, CancellationToken cancellation, Action completedAction = null)
        {
            // GetMessage runs on a worker thread. The continuation is skipped when cancelled, and
            // otherwise runs on the UI context, where it logs a fault or shows the login message
            // and then calls completedAction. The final OnlyOnFaulted continuation logs exceptions
            // thrown inside that UI continuation.
            return Task.Factory.StartNew(() => GetMessage(request), cancellation).ContinueWith(task =>
            {
                // A faulted fetch is logged and returns early, so completedAction is not called.
                if (task.Exception != null)
                {
                    _logger.Log(task.Exception);
                    return;
                }
                else if (task.Result != null)
                {
                    // The message's ContentId names the view entity, and the message itself is
                    // passed as its data.
                    _context.Presenter.ShowUIView(UIViewType.InProductMessaging, new EntityInfo(typeof(ProductMessageEntity), task.Result.ContentId, task.Result));
                }
                if (completedAction != null)
                {
                    completedAction.Invoke();
                }
            }, cancellation, TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext())
            .ContinueWith(task => _logger.Log(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private IProductMessage GetMessage(IProductMessageRequest request)
        {
            // Sample files get no messages, and the stored trigger list from an earlier fetch is
            // left as it was.
            if (_context.Presenter.ActiveCompanyFile.Licence.IsSampleFile)
            {
                return null;
            }
            var tryGetMessageResponse = request.Get();
            // The list is rebuilt before the login message is pulled, so only messages from this
            // response stay available for later view triggers.
            SetTriggerMessages(tryGetMessageResponse);

            // Removes the CompanyFile.Open message from the list, so it is shown once and not
            // matched again.
            return PullMessage(ProductMessageServerResponse.LoginMessageTrigger);
        }

        private void SetTriggerMessages(ProductMessageServerResponse response)
        {
            // A fresh list is set even when the response or its Messages is null, which drops
            // messages from an earlier fetch.
            _triggerMessageListInstance = new List<IProductMessage>();

            if (response == null || response.Messages == null) { return; }

            foreach (var message in response.Messages)
            {
                // Only the first message for each trigger text is kept, compared without regard to
                // case. With two messages for "activity.open" and "Activity.Open", the second is
                // skipped. This keeps at most one match for the SingleOrDefault in PullMessage.
                if (!_triggerMessageListInstance.Any(m => string.Equals(m.Trigger, message.Trigger, StringComparison.OrdinalIgnoreCase)))
                {
                    _triggerMessageListInstance.Add(message.ConvertToProductMessage());
                }
            }
        }

        public void ShowAvailableProductMessagesForAction(UIViewType view, TriggerAction trigger)
        {
            try
            {
                // Joins the enum names with a dot, so GeneralPreferences and Close give
                // "GeneralPreferences.Close".
                var triggerText = string.Format("{0}.{1}", view, trigger);
                var message = PullMessage(triggerText);
                if (message != null)
                {
                    ShowWindow(message);
                }
            }
            catch (Exception exception)
            {
                _logger.Log(exception);
            }
        }

        private IProductMessage PullMessage(string triggerText)
        {
            if (_triggerMessageListInstance == null) { return null; }

            // Matching ignores case. The match is then removed, so each message is shown at most
            // once per fetch.
            var message =
                _triggerMessageListInstance.SingleOrDefault(
                    m => string.Equals(m.Trigger, triggerText, StringComparison.OrdinalIgnoreCase));
            if (message == null) { return null; }

            _triggerMessageListInstance.Remove(message);

            return message;
        }

        private void ShowWindow(IProductMessage message)
        {
            _context.Presenter.ShowUIView(UIViewType.InProductMessaging, new EntityInfo(typeof(ProductMessageEntity), message.ContentId, message));
        }
    }
}
