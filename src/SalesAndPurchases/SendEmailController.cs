/*
 * Drives a send-email screen for sales and purchase documents. OnAfterInitializedController reads
 * the first entity parameter for the form category, printing parameters, card id, form name,
 * document number and, for sales, the saved sale and any custom content. It then fills in, in
 * order, the recipient card, the default subject and body, the form template, the phone numbers
 * and the auto-attached documents. While addresses are typed, the key handlers, a one-second timer
 * and ValidateEmailAddresses work together through two view callbacks that
 * SetupForAddressValidation must register first. SendEmail validates the addresses, packs the
 * form, attachments, amount and part-payment state into one message for the notification helper,
 * and records part-payment feedback only after a successful send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Attachment;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using Timer = System.Threading.Timer;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class SendEmailController : BaseController
    {
        private int _cardId;
        private string _userFormName;
        private string _eventid;
        /// <summary>
        /// Set only when the entity parameter is a SendEmailSalesEntInfo, so it stays null for
        /// purchase emails. Its runtime type, matched against ISaleEvent, ISaleOrder and
        /// ISaleQuote, decides online payment, status, amount, transaction type and part-payment
        /// behaviour.
        /// </summary>
        private object _lastSalesSaved;
        private ICustomEmailContent _customEmailContent;
        private IPaymentScheduleFeedbackStateStore _paymentScheduleFeedbackStateStore;
        /// <summary>
        /// Created stopped by SetupForAddressValidation. StartValidationTimer arms it with
        /// TimerPeriod, and it is stopped again on each key-down, on a successful validation and on
        /// disposal.
        /// </summary>
        private Timer _validationTimer;
        /// <summary>
        /// These two callbacks are the only way validation results reach the view.
        /// ValidateEmailAddresses, SetErrorConditionMessage and OnEmailAddressesInputStart invoke
        /// them directly, so SetupForAddressValidation must run before any of those.
        /// </summary>
        private Action<string> _showAddressValidationErrorConditionAction;
        private Action _clearAddressValidationErrorConditionAction;
        private readonly Func<List<KeyValuePair<EmailAddressNames, string>>> _getEmailAddressNamesListFunc;
        private List<string> _attachments;
        private List<IDocument> _autoAttachedDocuments;
        /// <summary>
        /// Holds the attachment paths copied by FilterRemainingAutoAttachedDocuments.
        /// RemoveAttachment uses it to tell removed auto-attached files apart from user files, and
        /// the private SendEmail sends its entries as AutoAttachments. It stays null until that
        /// copy is taken.
        /// </summary>
        private List<string> _remainingAutoAttachedDocuments;
        /// <summary>
        /// Cache for GetEmailResourceType. The default enum value means nothing has been computed
        /// yet, so a result equal to the default is worked out again on every call.
        /// </summary>
        private EmailResourceType _emailResourceType;
        private ISecureInvoicingHelper _secureInvoicingHelper;
        private IPaymentIdentificationHelper _paymentIdentificationHelper;
        private readonly Lazy<IAttachmentTrackingHelper> _trackingHelper;
        private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;
        /// <summary>
        /// Two alternatives. The first is an optional leading 0, then 4 and two digits, then three
        /// digits and three digits with optional single spaces between groups. The second is the
        /// same number after +61 and an optional space. For example "0412 345 678", "412345678" and
        /// "+61 412 345 678" all match.
        /// </summary>
        private const string _phoneNumberRegex = @"^0?4\d{2}\s?\d{3}\s?\d{3}$|^\+61\s?4\d{2}\s?\d{3}\s?\d{3}$";

        /// <summary>
        /// Due time and period in milliseconds for the validation timer, so once started the
        /// callback fires every second until the timer is stopped.
        /// </summary>
        public const int TimerPeriod = 1000;
        /// <summary>
        /// Suffixes appended by SetErrorConditionMessage, singular when exactly one address is
        /// invalid and plural otherwise.
        /// </summary>
        public const string IsNotAValidEmailAddress = "is not a valid email address";
        public const string AreNotValidEmailAddresses = "are not valid email addresses";

        /// <summary>
        /// Replaced as a whole by InitPhoneNumbers during initialisation; it keeps its empty
        /// starting list for purchase emails or cards without addresses.
        /// </summary>
        public List<string> PhoneNumbers { get; set; } = new List<string>();

        private NotificationHelper _notificationHelper;
        
        /// <summary>
        /// Created on first access from the current Context and reused afterwards;
        /// RegisterPaymentScheduleFeedbackSend is its only user here.
        /// </summary>
        private IPaymentScheduleFeedbackStateStore PaymentScheduleFeedbackStateStore =>
            _paymentScheduleFeedbackStateStore ??= new PaymentScheduleFeedbackStateStore(Context);

        /// <summary>
        /// Uses this controller's own GetEmailAddressNamesList as the address source. The tracking
        /// helper is built lazily, and its lambda reads _transactionType each time it is asked, so
        /// it reflects whatever sale is loaded at the time of tracking.
        /// </summary>
        public SendEmailController()
        {
            _getEmailAddressNamesListFunc = GetEmailAddressNamesList;
            _trackingHelper = new Lazy<IAttachmentTrackingHelper>(() =>
                new AttachmentTrackingHelper<SendEmailController>(this, () => _transactionType));
        }

        /// <summary>
        /// Lets the caller supply the address-list source used by
        /// GetUIEmailAddressListForSelectionDropDown. A null notificationHelper is replaced by a
        /// Context-based one the first time the NotificationHelper property is read.
        /// </summary>
        public SendEmailController(Func<List<KeyValuePair<EmailAddressNames, string>>> getEmailAddressNamesListFunc, NotificationHelper notificationHelper = null)
        {
            _getEmailAddressNamesListFunc = getEmailAddressNamesListFunc;
            _notificationHelper = notificationHelper;
        }

        public SendEmailController(List<string> attachments)
        {
            _attachments = attachments;
        }

        /// <summary>
        /// Takes ready-made attachment paths and wraps the given tracking helper in a Lazy so that
        /// all tracking calls go through _trackingHelper.Value, as in the other paths.
        /// </summary>
        public SendEmailController(List<string> attachments, IAttachmentTrackingHelper trackingHelper)
        {
            _attachments = attachments;
            _trackingHelper = new Lazy<IAttachmentTrackingHelper>(() => trackingHelper);
        }

        /// <summary>
        /// Provides access to the default email sending card
        /// </summary>
        public UICard EmailCard { get; set; }

        /// <summary>
        /// Provides access to the default email sending form definition
        /// </summary>
        public UIFormTemplateDefinition SelectedForm { get; set; }

        /// <summary>
        /// Provides access to the printing parameters used to construct the form
        /// </summary>
        public IEnumerable<FormPrintingParams> FormPrintingParams { get; private set; }

        /// <summary>
        /// Provides access to the email options
        /// </summary>
        public FormSubCategories FormSubCategory { get; private set; }

        /// <summary>
        /// Provides access to the email options
        /// </summary>
        public FormCategories FormCategory { get; private set; }

        /// <summary>
        /// Email subject
        /// </summary>
        public string DefaultSubject { get; private set; }

        /// <summary>
        /// Email message
        /// </summary>
        public string DefaultMessage { get; private set; }

        /// <summary>
        /// True only for a saved invoice whose online payment setting equals Enabled. Orders,
        /// quotes, other objects and no sale all give false.
        /// </summary>
        public bool OnlinePaymentMethodEnabled
        {
            get
            {
                if (_lastSalesSaved == null)
                {
                    return false;
                }

                if (_lastSalesSaved is ISaleEvent invoice)
                {
                    // GetValueOrDefault(Enabled) means an invoice with no online payment value set
                    // is treated as enabled. For example, null gives Enabled == Enabled, which is
                    // true.
                    return invoice.OnlinePaymentMethod.GetValueOrDefault((int)
                        VALNEVIK.Huxley.API.Enums.OnlinePayments.OnlinePaymentMethod.Enabled) ==
                           (int)VALNEVIK.Huxley.API.Enums.OnlinePayments.OnlinePaymentMethod.Enabled;
                }

                if (_lastSalesSaved is ISaleOrder order)
                {
                    return false;
                }

                if (_lastSalesSaved is ISaleQuote quote)
                {
                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// An invoice is checked for overpayment before open or closed, so an overpaid invoice
        /// reports Credit even while it is still open. With no sale, or an unknown type, the result
        /// is Open.
        /// </summary>
        public SalesStatus SalesStatus
        {
            get
            {
                if (_lastSalesSaved == null)
                {
                    return SalesStatus.Open;
                }

                if (_lastSalesSaved is ISaleEvent invoice)
                {
                    if (invoice.IsOverpaid)
                    {
                        return SalesStatus.Credit;
                    }

                    return invoice.IsOpen ? SalesStatus.Open : SalesStatus.Closed;
                }

                if (_lastSalesSaved is ISaleOrder)
                {
                    return SalesStatus.Order;
                }

                if (_lastSalesSaved is ISaleQuote)
                {
                    return SalesStatus.Quote;
                }

                return SalesStatus.Open;
            }
        }

        /// <summary>
        /// Reads IsForeignSale from whichever sale type is loaded and gives false when there is
        /// none. FormattedAmount uses it to choose both the amount fields and the number format.
        /// </summary>
        public bool IsForeignCurrencyTransaction
        {
            get
            {
                switch (_lastSalesSaved)
                {
                    case ISaleEvent invoice:
                        return invoice.IsForeignSale;
                    case ISaleOrder order:
                        return order.IsForeignSale;
                    case ISaleQuote quote:
                        return quote.IsForeignSale;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Adds the sale amount and its effective tax, taking the foreign-currency fields for
        /// foreign sales. For an unknown object type the sum stays zero and is still formatted.
        /// </summary>
        public string FormattedAmount
        {
            get
            {
                if (_lastSalesSaved == null)
                {
                    return string.Empty;
                }

                var amount = decimal.Zero;
                if (!IsForeignCurrencyTransaction)
                {
                    switch (_lastSalesSaved)
                    {
                        case ISaleEvent invoice:
                            amount += invoice.Amount.Value + invoice.EffectiveTaxAmount.Value;
                            break;
                        case ISaleOrder order:
                            amount += order.Amount.Value + order.EffectiveTaxAmount.Value;
                            break;
                        case ISaleQuote quote:
                            amount += quote.Amount.Value + quote.EffectiveTaxAmount.Value;
                            break;
                    }
                }
                else
                {
                    switch (_lastSalesSaved)
                    {
                        case ISaleEvent invoice:
                            amount += invoice.AmountForeign.Value + invoice.EffectiveTaxAmountForeign;
                            break;
                        case ISaleOrder order:
                            amount += order.AmountForeign.Value + order.EffectiveTaxAmountForeign;
                            break;
                        case ISaleQuote quote:
                            amount += quote.AmountForeign.Value + quote.EffectiveTaxAmountForeign;
                            break;
                    }
                }

                // "C2" formats with the current culture's currency symbol, while "N2" gives a
                // plain number with group separators and no symbol, since the foreign currency is
                // not known here. For example, 1000 + 100 tax in a foreign sale gives "1,100.00"
                // under a culture that uses those separators.
                return amount.ToString(IsForeignCurrencyTransaction ? "N2" : "C2");
            }
        }

        #region SecureInvoicing

        /// <summary>
        /// Both texts insert the same remaining-days text from SecureInvoicingHelper into different
        /// localised templates, one as a warning and one as the ID-verification description.
        /// </summary>
        public string GetRemainDaysWarningContent()
        {
            var remainDaysText = SecureInvoicingHelper.GetRemainDaysText();
            return string.Format(Languages.SendEmail_RemainDaysWarningInfo, remainDaysText);
        }

        public string GetRemainDaysOnIDVerificationDesc()
        {
            var remainDaysText = SecureInvoicingHelper.GetRemainDaysText();
            return string.Format(Languages.SendEmail_SecureInvoicing_VerificationDescription,remainDaysText);
        }

        #endregion

        #region Email address handling

        /// <summary>
        /// Gets the email address names list
        /// </summary>
        /// <returns>Returns email addresses</returns>
        public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList()
        {
            var output = new List<KeyValuePair<EmailAddressNames, string>>();

            // An empty list is returned when the entity has no parameters or no card with
            // addresses has been loaded, so the drop-down then shows nothing.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Any() == false || CardAddressList == null)
            {
                return output;
            }

            // The enum's declaration order is mapped onto the card address keys starting at 1. The
            // first EmailAddressNames value pairs with address 1, the second with address 2, and
            // so on.
            var addressPositionIndex = 1;
            foreach (var name in Enum.GetValues(typeof(EmailAddressNames)))
            {
                // Each entry carries the localised name, followed by a space and the address email
                // when that address exists and has a non-blank email. Otherwise the entry holds
                // just the name, which the drop-down later filters out.
                if (CardAddressList.ContainsKey(addressPositionIndex) && CardAddressList[addressPositionIndex] != null &&
                    !string.IsNullOrWhiteSpace(CardAddressList[addressPositionIndex].Email))
                {
                    output.Add(new KeyValuePair<EmailAddressNames, string>((EmailAddressNames)name,
                        ((EmailAddressNames)name).GetLocalisedText(ProductProfile) + " " +
                        CardAddressList[addressPositionIndex].Email));
                }
                else
                {
                    output.Add(new KeyValuePair<EmailAddressNames, string>((EmailAddressNames)name,
                        ((EmailAddressNames)name).GetLocalisedText(ProductProfile)));
                }

                addressPositionIndex++;
            }

            return output;
        }

        /// <summary>
        /// The address source is invoked once when this method runs, but the Where and Select steps
        /// are deferred. Each enumeration of the result rebuilds new UIEmailAddress objects, so
        /// edits made to one enumeration's items are not seen in the next.
        /// </summary>
        public IEnumerable<UIEmailAddress> GetUIEmailAddressListForSelectionDropDown(string emailAddresses)
        {
            var emailAddressesInUse = ConvertEmailAddressesStringToIEnumerable(emailAddresses);
            // Drops values ending in "Email <digit>:", which are names with no address, and strips
            // the "Email <digit>: " prefix from the rest. An address is marked in use when it
            // equals an entry of the current string without regard to case. Both Checked and
            // WasInUse start from that value, so only the user's toggles differ.
            var uiEmailAddresses = _getEmailAddressNamesListFunc
                .Invoke()
                .Where(x => !string.IsNullOrWhiteSpace(x.Value) && !Regex.IsMatch(x.Value, @"Email [0-9]:$"))
                .Select(x => new {x, emailAddress = Regex.Replace(x.Value, "Email [0-9]: ", string.Empty).Trim()})
                .Select(a => new
                {
                    des = a,
                    emailAddressIsInUse =
                        emailAddressesInUse.FirstOrDefault(email => string.Equals(email, a.emailAddress, StringComparison.InvariantCultureIgnoreCase)) != null
                })
                .Select(a =>
                    new UIEmailAddress
                    {
                        LocationName = a.des.x.Key.ToString(),
                        EmailAddress = a.des.emailAddress,
                        Checked = a.emailAddressIsInUse,
                        WasInUse = a.emailAddressIsInUse,
                    });

            return uiEmailAddresses;
        }
        
        /// <summary>
        /// Updates the emaill addresses used in the email.
        /// </summary>
        /// <param name="uiEmailAddresses">The ui email address being edited.</param>
        /// <param name="emailAddresses">The string of eamil addresses.</param>
        /// <returns>The string of updated email addresses.</returns>
        public string UpdateEmailAddresses(IEnumerable<UIEmailAddress> uiEmailAddresses, string emailAddresses)
        {
            // Only a changed check state touches the string. Unchecking a used address removes it,
            // checking an unused one appends it, and unchanged items are skipped. The edits apply
            // in order to the running string.
            string output = emailAddresses;
            foreach (var uiEmailAddress in uiEmailAddresses)
            {
                if (uiEmailAddress.WasInUse && !uiEmailAddress.Checked)
                {
                    output = RemoveEmailAddress(output, uiEmailAddress.EmailAddress);
                    continue;
                }

                if (!uiEmailAddress.WasInUse && uiEmailAddress.Checked)
                {
                    output = AddEmailAddress(output, uiEmailAddress.EmailAddress);
                }
            }

            return output;
        }

        /// <summary>
        /// Sets up the controller for address validation
        /// </summary>
        /// <param name="showAddressValidationErrorConditionAction">The action that is used to display address validation error conditions</param>
        /// <param name="clearAddressValidationErrorConditionAction">The action that is used to clear any address validation error conditions</param>
        /// <param name="timedValidationAction">The action that is used if the validation timer has finished</param>
        public void SetupForAddressValidation(Action<string> showAddressValidationErrorConditionAction,
            Action clearAddressValidationErrorConditionAction, Action<object> timedValidationAction)
        {
            // Passing Timeout.Infinite for both due time and period creates the timer without
            // starting it. System.Threading.Timer runs the callback on a thread-pool thread and
            // passes the null state given here.
            var validationTimer = new Timer((a) => timedValidationAction(a), null, Timeout.Infinite, Timeout.Infinite);
            SetupForAddressValidation(showAddressValidationErrorConditionAction, clearAddressValidationErrorConditionAction,
                validationTimer);
        }

        /// <summary>
        /// Sets up the controller for address validation
        /// </summary>
        /// <param name="showAddressValidationErrorConditionAction">Action to show address validation error state</param>
        /// <param name="clearAddressValidationErrorConditionAction">Action to clear any address input validation error state</param>
        /// <param name="validationTimer">Timer responsible for triggering address input validation</param>
        public void SetupForAddressValidation(Action<string> showAddressValidationErrorConditionAction,
            Action clearAddressValidationErrorConditionAction, Timer validationTimer)
        {
            _showAddressValidationErrorConditionAction = showAddressValidationErrorConditionAction;
            _clearAddressValidationErrorConditionAction = clearAddressValidationErrorConditionAction;
            // Disposing any earlier timer before replacing it stops a timer from an earlier setup
            // from firing again.
            DisposeValidationTimer();
            _validationTimer = validationTimer;
        }

        /// <summary>
        /// Disposes of the validation timer if it exists
        /// </summary>
        public void DisposeValidationTimer()
        {
            if (_validationTimer == null)
            {
                return;
            }

            StopValidationTimer();
            _validationTimer.Dispose();
            _validationTimer = null;
        }

        /// <summary>
        /// Stops the validation timer
        /// </summary>
        public void StopValidationTimer()
        {
            if (_validationTimer == null)
            {
                return;
            }

            // Both arguments are -1, which is Timeout.Infinite, so the timer is paused but kept
            // for a later StartValidationTimer.
            _validationTimer.Change(-1, -1);
        }

        /// <summary>
        /// Starts/resumes the validation timer
        /// </summary>
        public void StartValidationTimer()
        {
            if (_validationTimer == null)
            {
                return;
            }

            // A null timer, meaning setup not done or already disposed, makes both start and stop
            // do nothing.
            _validationTimer.Change(TimerPeriod, TimerPeriod);
        }

        /// <summary>
        /// Validates all of the email addressses in the input comma or semi-colon delimited string
        /// </summary>
        /// <param name="emailAddresses">The semi-colon or comma delimited email addresses</param>
        /// <returns>true if all valid</returns>
        public bool ValidateEmailAddresses(string emailAddresses)
        {
            // A null or empty string shows the empty-address message and fails without calling the
            // address utility.
            if (string.IsNullOrEmpty(emailAddresses))
            {
                _showAddressValidationErrorConditionAction.Invoke(Languages.CardEmail_EmailAddressEmpty);
                return false;
            }

            // The utility returns one tuple per address: Item1 is whether it is valid and Item2 is
            // the address text used in the message. An all-valid result clears the error and stops
            // the timer, so periodic checks end once the input is good.
            var validnessIndex = Huxley.Utilities.EmailUtility.ValidateEmailAdresses(emailAddresses);
            if (validnessIndex.All(a => a.Item1))
            {
                // everything is OK
                _clearAddressValidationErrorConditionAction.Invoke();
                StopValidationTimer();

                return true;
            }

            // these set up the appropriate message
            SetErrorConditionMessage(validnessIndex);

            return false;
        }
        
        /// This method needs to be consistent with the method "ValidateEmailAddresses(string"
        public void SetErrorConditionMessage(IEnumerable<Tuple<bool, string>> validnessIndex)
        {
            // It builds a list of the invalid addresses in quotes. For three, 'a', 'b' and 'c',
            // the loop gives "'a', 'b' and 'c'" followed by AreNotValidEmailAddresses. For two, it
            // gives "'a' and 'b'". For one, it gives "'a'" followed by IsNotAValidEmailAddress. An
            // input with no invalid entries shows nothing.
            var errorConditionMessage = string.Empty;
            var invalids = validnessIndex.Where(a => !a.Item1).ToList();
            if (!invalids.Any())
            {
                // everything is OK
                return;

            }
            var i = -1;
            var j = invalids.Count();
  
            // these set up the appropriate message
            foreach (var x in invalids)
            {                
                // i counts from 0. The first item has no prefix. Middle items get ", " only when
                // there are more than two. The last item gets " and " (or ", and " is not
                // produced, since the comma is skipped for the last index).
                errorConditionMessage += string.Format("{0}{1}",
                    ((++i > 0) ? string.Format("{0} {1}", (j > 2 && i != j - 1) ? "," : "", (i == j - 1) ? "and " : "") : ""),
                    string.Format("'{0}'", x.Item2));
            }
            var errorMessage = string.Format("{0} {1}", errorConditionMessage, (j == 1) ? IsNotAValidEmailAddress : AreNotValidEmailAddresses);
            _showAddressValidationErrorConditionAction.Invoke(errorMessage);
            return;
        }
        
        /// <summary>
        /// React to a user input at the start of a sensitive event
        /// </summary>
        /// <param name="emailAddresses">The current addresses</param>
        /// <param name="e">The user input event</param>
        /// <param name="selectionStart">The starting position of the text cursor</param>
        /// <returns>The determined position of the text cursor.  Value will be -1 if this event triggered an update to <paramref name="emailAddresses"/></returns>
        public int OnEmailAddressesInputStart(string emailAddresses, KeyEventArgs e, int selectionStart)
        {
            // Any key press pauses the timed validation, so it does not fire while the user is
            // still typing. OnEmailAddressesInputEnd restarts it for ordinary keys.
            StopValidationTimer();

            // If one of the separating keys < ; , space > is entered at the start of the text box or if
            // there is more than one of the keys entered at the start / end as part of a paste action a
            // large part of the text will be highlighted in red.
            // - determine what the key press is
            // - if the control is empty, do not do anything
            // - if the control already has a semi-colon (at the start of text or the character before the
            //   position of the text cursor), do not do anything
            if (e.KeyCode != Keys.OemSemicolon &&
                e.KeyCode != Keys.Oemcomma &&
                e.KeyCode != Keys.Space)
            {
                // An ordinary key clears the shown error, while Delete and Backspace leave it so
                // that OnEmailAddressesInputEnd can re-check the shortened text.
                if (e.KeyCode != Keys.Delete && e.KeyCode != Keys.Back)
                {
                    _clearAddressValidationErrorConditionAction.Invoke();
                }

                return -1;
            }

            if (selectionStart == 0 ||
                emailAddresses[selectionStart - 1] == ';' ||
                (emailAddresses.Length > selectionStart && emailAddresses[selectionStart] == ';'))
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                return -1;
            }

            // An accepted separator validates the text as it stands and returns the cursor moved
            // one place past it. -1 is returned both for ordinary keys and for suppressed
            // separators.
            ValidateEmailAddresses(emailAddresses);
            return selectionStart + 1;
        }

        /// <summary>
        /// React to a user input at the end of a sensitive event
        /// </summary>
        /// <param name="emailAddresses">The current addresses</param>
        /// <param name="e">The user input event</param>
        /// <param name="selectionStart">The ending position of the text cursor</param>
        /// <returns>
        /// The updated version of <paramref name="emailAddresses"/> and the determined position of the
        /// text cursor.  Value will be -1 if this event triggered an update to <paramref name="emailAddresses"/>
        /// </returns>
        public Tuple<int, string> OnEmailAddressesInputEnd(string emailAddresses, KeyEventArgs e, int selectionStart)
        {
            // When a key press has been detected we want to make sure it's not one of the separating keys
            // or space or delete.  if it is one of the separating keys then we should do some checking
            // (e.g. replace a comma or space with a semi-colon).  if it is not one of the separating keys
            // then we want the validation timer to kick in.
            if (e.KeyCode == Keys.Oemcomma || e.KeyCode == Keys.Space)
            {
                var tempCPS = selectionStart;
                var tempText = emailAddresses.Replace(",", ";").Replace(" ", ";");
                ValidateEmailAddresses(emailAddresses);
                return new Tuple<int, string>(tempCPS + 1, tempText);
            }

            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                // this if statement is handling a use case where the user deletes everything in the
                // control except a semi-colon and starts retyping without deleting the semi-colon
                ValidateEmailAddresses(emailAddresses);
                return new Tuple<int, string>(selectionStart, emailAddresses.Replace(";;", ";"));
            }

            // Any other key, including ';', arms the timer and leaves the text alone. The timer's
            // callback then validates after a second, and each new key-down pauses it again.
            StartValidationTimer();
            return new Tuple<int, string>(-1, emailAddresses);
        }

        /// <summary>
        /// Called when the email address validation is an indeterminate state
        /// </summary>
        /// <param name="emailAddresses">The email addresses</param>
        public void OnEmailAddressValidationEnding(string emailAddresses)
        {
            StopValidationTimer();
            ValidateEmailAddresses(emailAddresses);
        }

        /// <summary>
        /// Adds an email address from an input string of addresses
        /// </summary>
        /// <param name="input">The input to add to</param>
        /// <param name="emailAddressToAdd">The email address to add</param>
        /// <returns>The string with the new email address</returns>
        public string AddEmailAddress(string input, string emailAddressToAdd)
        {
            return input +
               $"{(!string.IsNullOrWhiteSpace(input) && !input.EndsWith(";") ? ";" : null)}{emailAddressToAdd};";
        }

        /// <summary>
        /// Removes an email address from an input string of addresses
        /// </summary>
        /// <param name="input">The input to remove from</param>
        /// <param name="emailAddressToRemove">The email address to remove</param>
        /// <returns>The string with the email address removed</returns>
        public string RemoveEmailAddress(string input, string emailAddressToRemove)
        {
            if (string.IsNullOrWhiteSpace(input)) return input;
            return input.Replace(emailAddressToRemove, null).Replace(";;", ";").TrimStart(';');
        }

        /// <summary>
        /// Converts an email address string to a IEnumerable
        /// </summary>
        /// <param name="input">The string to convert</param>
        /// <returns>The email addresses</returns>
        public IEnumerable<string> ConvertEmailAddressesStringToIEnumerable(string input)
        {
            var emailAddresses = new List<string>();
            if (string.IsNullOrWhiteSpace(input))
            {
                return emailAddresses;
            }

            if(input.Contains(";"))
            {
                emailAddresses.AddRange(input.Split(';'));
            }
            else
            {
                emailAddresses.Add(input);
            }

            // Only the last entry is dropped when blank, which removes the empty piece left by a
            // trailing ';'. Blank entries in the middle and untrimmed spaces are kept.
            var last = emailAddresses.Count - 1;
            if (string.IsNullOrWhiteSpace(emailAddresses[last]))
            {
                emailAddresses.RemoveAt(last);
            }

            return emailAddresses;
        }

        public bool IsValidAuPhoneNumber(string phoneNumber)
        {
            // Null or empty input returns false before the regex runs. IgnoreCase has no effect on
            // this pattern because it contains only digits, spaces and '+'.
            return !string.IsNullOrEmpty(phoneNumber) && Regex.IsMatch(phoneNumber, _phoneNumberRegex,
                RegexOptions.IgnoreCase);
        }

        #endregion

        #region Private

        /// <summary>
        /// Sets the default card
        /// </summary>
        private void SetDefaultCard()
        {
            // When the card id finds no card, EmailCard keeps its current value. It stays null
            // unless a caller set it, and then the address list and phone numbers come out empty.
            var service = Context.CreateService<ICardService>(false);
            var card = service.GetItemById(_cardId);
            if (card == null)
            {
                return;
            }

            EmailCard = this.ConstructUIModel<ICard, UICard>(card);
        }

        /// <summary>
        /// Sets the default subject and message
        /// </summary>
        private void SetDefaultSubjectAndMessage()
        {
            // Each category reads the first printing parameter of its own kind and stops when
            // there is none, leaving the subject and message null. A category that is neither
            // purchases nor sales also leaves them unset.
            if (FormCategory == FormCategories.PurchasesAndExpenses)
            {
                var formParams = FormPrintingParams.OfType<FormPurchaseParams>().FirstOrDefault();
                if (formParams == null)
                {
                    return;
                }

                // With the matching include-number preference on, the document number is put in
                // front of the preference subject. For example, number "00012" and subject "Your
                // bill" give "Bill 00012; Your bill".
                if (formParams.PurchaseStatus == FormPurchaseStatus.Bill)
                {
                    DefaultMessage = CompanyPreferences.DefaultPurchaseInvoiceEmailBody;
                    DefaultSubject = CompanyPreferences.IncludePurchaseNumberInEmail
                        ? $"Bill {_eventid}; {CompanyPreferences.DefaultPurchaseInvoiceEmailSubject}"
                        : CompanyPreferences.DefaultPurchaseInvoiceEmailSubject;
                }

                if (formParams.PurchaseStatus == FormPurchaseStatus.Order)
                {
                    DefaultMessage = CompanyPreferences.DefaultPurchaseOrderEmailBody;
                    DefaultSubject = CompanyPreferences.IncludePurchaseOrderNumberInEmail
                        ? $"Order {_eventid}; {CompanyPreferences.DefaultPurchaseOrderEmailSubject}"
                        : CompanyPreferences.DefaultPurchaseOrderEmailSubject;
                }

                if (formParams.PurchaseStatus == FormPurchaseStatus.Quote)
                {
                    DefaultMessage = CompanyPreferences.DefaultPurchaseQuoteEmailBody;
                    DefaultSubject = CompanyPreferences.IncludePurchaseQuoteNumberInEmail
                        ? $"Quote {_eventid}; {CompanyPreferences.DefaultPurchaseQuoteEmailSubject}"
                        : CompanyPreferences.DefaultPurchaseQuoteEmailSubject;
                }
            }

            if (FormCategory == FormCategories.SalesAndIncome)
            {
                var formParams = FormPrintingParams.OfType<FormInvoiceParams>().FirstOrDefault();
                if (formParams == null)
                {
                    return;
                }

                // Sales invoices and quotes go through SetCustomMessageAndSubject, so custom
                // content from the entity parameter can replace the preference texts. Sales orders
                // always use the preference texts.
                if (formParams.InvoiceStatus == FormInvoiceStatus.Invoice)
                {
                    SetCustomMessageAndSubject(
                        CompanyPreferences.DefaultSaleInvoiceEmailBody, 
                        CompanyPreferences.DefaultSaleInvoiceEmailSubject, 
                        CompanyPreferences.IncludeInvoiceNumberInEmail,
                        "Invoice");
                }

                if (formParams.InvoiceStatus == FormInvoiceStatus.Order)
                {
                    DefaultMessage = CompanyPreferences.DefaultSaleOrderEmailBody;
                    DefaultSubject = CompanyPreferences.IncludeInvoiceOrderNumberInEmail
                        ? $"Order {_eventid}; {CompanyPreferences.DefaultSaleOrderEmailSubject}"
                        : CompanyPreferences.DefaultSaleOrderEmailSubject;
                }

                if (formParams.InvoiceStatus == FormInvoiceStatus.Quote)
                {
                    SetCustomMessageAndSubject(
                        CompanyPreferences.DefaultSaleQuoteEmailBody,
                        CompanyPreferences.DefaultSaleQuoteEmailSubject,
                        CompanyPreferences.IncludeInvoiceQuoteNumberInEmail,
                        "Quote");
                }
            }

            // When custom content exists, both its body and its subject replace the defaults
            // together. The number prefix uses the given status word, so for example an invoice
            // numbered 123 gives "Invoice 123; " plus the subject.
            void SetCustomMessageAndSubject(string defaultEmailBody, string defaultEmailSubject, bool includeNumberInEmail, string invoiceStatus)
            {
                var customContent = GetCustomEmailContent();
                var message = customContent != null ? customContent.Body : defaultEmailBody;
                var subject = customContent != null ? customContent.Subject : defaultEmailSubject;
                DefaultMessage = message;

                DefaultSubject = includeNumberInEmail ? invoiceStatus + " "  + _eventid + "; " + subject : subject;
            }
        }

        private void SetDefaultFormForType()
        {
            // The template is chosen in order of preference: the form name from the entity
            // parameter, then the user's saved form for this subcategory, then the first template
            // available. With no templates at all, SelectedForm stays unset and the private
            // SendEmail throws.
            var templates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategory, FormSubCategory);
            var templateDefinition = templates.FirstOrDefault(t => t.FormTemplateName == _userFormName);
            if (templateDefinition == null)
            {
                var defaulformname = this.GetSubcatFormNameUserProperty(FormSubCategory);
                templateDefinition = templates.FirstOrDefault(t => t.FormTemplateName == defaulformname) ??
                                     templates.FirstOrDefault();
            }

            if (templateDefinition != null)
            {
                SelectedForm = this.ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(templateDefinition);
            }
        }
        
        private ISecureInvoicingHelper SecureInvoicingHelper => _secureInvoicingHelper ??=
            new SecureInvoicingHelper(Context);
        
        private IPaymentIdentificationHelper PaymentIdentificationHelper => _paymentIdentificationHelper ??=
            new PaymentIdentificationHelper(Context);

        private string SaleDocumentKey
        {
            get
            {
                // Gives the attachment-relationship key for the loaded sale. Orders and quotes
                // have their own keys, and every other status, including Open, Closed and Credit
                // invoices and no sale, uses the invoice key.
                return SalesStatus switch
                {
                    SalesStatus.Order => "OrderUID",
                    SalesStatus.Quote => "QuoteUID",
                    _ => "InvoiceUID"
                };
            }
        }

        private IAttachmentService AttachmentService => Context.CreateService<IAttachmentService>(false);

        private IDocument[] GetAttachments(Guid? businessEventUid, string documentKey)
        {
            // A missing or empty entity id returns no documents without calling the attachment
            // service.
            if ((businessEventUid ?? Guid.Empty) == Guid.Empty)
            {
                return new IDocument[] { };
            }

            var tResponse = AttachmentService.Documents(new AttachmentRelationship()
            {
                Key = documentKey,
                Value = businessEventUid.ToString()
            });

            // A service error is tracked against the id, or the empty-GUID text, and then treated
            // the same as having no documents, so initialisation carries on.
            if (tResponse.ErrorGettingDocument)
            {
                _trackingHelper.Value.TrackFailedAutoAttachedDocument(businessEventUid?.ToString() ?? Guid.Empty.ToString());
                return new IDocument[] { };
            }

            return (from document in tResponse.Documents
                                                select document).ToArray();
        }

        private void InitializeAutoAttachments()
        {
            // The entity id counts only when it is a Guid; any other type becomes null, and
            // GetAttachments then returns an empty array.
            var correctTransactionGuid = EntInfo.Id as Guid?;
            var documents = GetAttachments(correctTransactionGuid, SaleDocumentKey);
            if (documents is null || !documents.Any())
            {
                return;
            }

            // The documents are stored for AutoAttachedDocuments, and each one is tracked with its
            // size in KB, its file extension and the transaction id string.
            _autoAttachedDocuments = documents.ToList();

            foreach (var autoAttachedDocument in _autoAttachedDocuments)
            {
                var fileSize = DocumentHelper.ConvertFileSizeToKb(autoAttachedDocument.OriginalFileSize);
                var fileType = Path.GetExtension(autoAttachedDocument.FileName);
                var correctTransactionGuidString = GetCorrectTransactionGuid();
                _trackingHelper.Value.TrackAttachmentAutoAttached(fileSize,fileType, correctTransactionGuidString);
            }
        }

        private string GetCorrectTransactionGuid()
        {
            var correctTransactionGuid = EntInfo.Id as Guid?;
            
            return correctTransactionGuid?.ToString() ?? Guid.Empty.ToString();
        }

        /// <summary>
        /// Feeds the tracking helper built in the parameterless constructor, giving "Invoice",
        /// "Order", "Quote", or an empty string when no sale is loaded.
        /// </summary>
        private string _transactionType
        {
            get
            {
                switch (_lastSalesSaved)
                {
                    case ISaleEvent _:
                        return "Invoice";
                    case ISaleOrder _:
                        return "Order";
                    case ISaleQuote _:
                        return "Quote";
                    default:
                        return string.Empty;
                }
            }
        }
        #endregion


        #region Overrides

        /// <summary>
        /// Performs post-initialization functions.
        /// </summary>        
        protected override void OnAfterInitializedController()
        {
            var parameter = EntInfo.Parameters;
            // The first parameter must be a SendEmailEntInfo, otherwise ArgumentException is
            // thrown and nothing else is initialised.
            if (parameter == null || parameter.Length == 0 || !(parameter[0] is SendEmailEntInfo))
            {
                throw new ArgumentException("Invalid SendEmailController parameters");
            }

            var info = (SendEmailEntInfo)parameter[0];
            FormCategory = info.FormCategory;
            FormSubCategory = info.FormSubCategory;
            FormPrintingParams = info.FormPrintingParams;
            _cardId = info.CardId;
            _userFormName = info.FormName;
            _eventid = info.EventId;
            
            // Only the sales variant carries the saved sale and the custom content. Both must be
            // set before the steps below, since the subject, the phone numbers and the document
            // key all read them.
            if (info is SendEmailSalesEntInfo sendEmailSalesEntInfo)
            {
                _customEmailContent = sendEmailSalesEntInfo.CustomEmailContent;
                _lastSalesSaved = sendEmailSalesEntInfo.LastSalesSaved;
            }
            
            // The order matters. The card must be loaded before InitPhoneNumbers and the address
            // list, and FormCategory and FormPrintingParams must be assigned before the subject
            // and form lookups.
            SetDefaultCard();
            SetDefaultSubjectAndMessage();
            SetDefaultFormForType();
            InitPhoneNumbers();
            // Both attachment features follow Context.IsOnlineFile. Auto-attachments are loaded
            // only when multiple attachments are allowed and the email is not for purchases and
            // expenses.
            IsMultipleAttachmentFeatureEnabled = Context.IsOnlineFile;
            IsFileTypeWhitelistingFeatureEnabled = Context.IsOnlineFile;
            if(!IsMultipleAttachmentFeatureEnabled || FormCategory == FormCategories.PurchasesAndExpenses) { return; }
            InitializeAutoAttachments();

        }

        #endregion

        /// <summary>  
        /// Sends the email  
        /// </summary>
        public bool SendEmail(string emailAddresses, string subject, string message)
        {
            // Invalid addresses stop the send before anything is built, and the validation error
            // is shown through the registered callback. The user attachments come from
            // _attachments, which may be null.
            if (!ValidateEmailAddresses(emailAddresses))
            {
                return false;
            }

            if (!SendEmail(emailAddresses, subject, message, _attachments))
            {
                return false;
            }

            // Part-payment feedback is recorded only after the notification helper reports
            // success.
            RegisterPaymentScheduleFeedbackSend();
            return true;
        }

        public void RegisterPaymentScheduleFeedbackSend()
        {
            // Only sales invoices with at least one payment schedule count as a part-payment send.
            if (!IsPartPaymentInvoiceEmail())
            {
                return;
            }

            PaymentScheduleFeedbackStateStore.RecordPartPaymentEmailSent();
        }

        /// <summary>
        /// Main email method
        /// </summary>
        private bool SendEmail(string emailTo, string subject, string message, IEnumerable<string> attachments = null)
        {
            // A missing template is raised as an application exception instead of sending an email
            // without a form.
            if (SelectedForm == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.SendEmailSelectedFormNull);
            }

            var template = SelectedForm.BusinessObject;
            var entityUid = EntInfo.Id as Guid?;
            var parameter = FormPrintingParams.FirstOrDefault();
            var resourceType = GetEmailResourceType();
            var layoutType = GetLayoutType();
            List<IAttachmentContent> attachmentContents = null;
            // Paths are typed by extension, compared in upper case. For example, "a.pdf" and
            // "A.PDF" are Pdf, while "scan.jpg", a ".docx" file or a path without an extension are
            // all Image.
            if (attachments != null && attachments.Any())
            {
                attachmentContents = attachments.Select(att => new AttachmentContent
                {
                    ContentLocation = att,
                    Type = Path.GetExtension(att).ToUpper() == ".PDF"
                        ? AttachmentContentType.Pdf
                        : AttachmentContentType.Image
                }).Cast<IAttachmentContent>().ToList();
            }

            List<IAttachmentContent> autoAttachmentContents = null;

            // This list holds whatever FilterRemainingAutoAttachedDocuments last copied, minus any
            // removed through RemoveAttachment. If that method was never called, no
            // auto-attachments are sent.
            if (_remainingAutoAttachedDocuments != null && _remainingAutoAttachedDocuments.Any())
            {
                autoAttachmentContents = _remainingAutoAttachedDocuments.Select(att => new AttachmentContent
                {
                    ContentLocation = att,
                    Type = Path.GetExtension(att).ToUpper() == ".PDF"
                        ? AttachmentContentType.Pdf
                        : AttachmentContentType.Image
                }).Cast<IAttachmentContent>().ToList();
            }
            
            // For a sales invoice, the invoice id and number are placed on the shared notification
            // helper. Paying is allowed only when online payment is enabled and the invoice status
            // is Open, so closed or overpaid invoices cannot be paid.
            if (resourceType == EmailResourceType.SalesInvoice && parameter != null)
            {
                NotificationHelper.InvoiceGuid = parameter.Uid;
                NotificationHelper.InvoiceNumber = parameter.RecordId;
                NotificationHelper.CanPayInvoice = _lastSalesSaved != null && OnlinePaymentMethodEnabled && SalesStatus == SalesStatus.Open;
            }

            // A recipient name is sent only for organisation cards, taken from Name2; other
            // designations send null.
            var toName = EmailCard?.DesignationType == Designation.Organisation
                ? EmailCard?.Name2
                : null;

            var isForPartPaymentInvoice = IsPartPaymentInvoiceEmail();
            var (hasOverduedInstallment, formattedNeedToPayAmount) = GetOverdueStatusAndFormattedNeedToPayAmount();
            // Part-payment invoices show the amount now due from the schedules. Other emails show
            // the full amount from FormattedAmount, which is an empty string when no sale is
            // loaded.
            var chosenAmount = isForPartPaymentInvoice ? formattedNeedToPayAmount : FormattedAmount;
            var emailOptions = new MessageWithFormParameters
            {
                To = emailTo,
                Subject = subject,
                Body = message,
                PdfFileName = PdfFileName.ToFileName(),
                ResourceType = resourceType,
                FormTemplateDefinition = template,
                FormPrintingParams = parameter,
                Attachments = attachmentContents,
                EntityUid = entityUid,
                LayoutType = layoutType,
                DocumentNumber = _eventid,
                UseSms = UseSms,
                ToName = toName,
                ToPhoneNumber = ToPhoneNumber,
                FormattedAmount = chosenAmount,
                AutoAttachments = autoAttachmentContents,
                IsPartPayment = isForPartPaymentInvoice,
                HasOverdueInstallment = hasOverduedInstallment,
            };

            // The result of sending the message becomes the send result, and the public SendEmail
            // uses it to decide whether to record feedback.
            return NotificationHelper.SendMessageWithForm(emailOptions);
        }

        protected LayoutType GetLayoutType()
        {
            // Custom is the fallback whenever no mapping matches.
            var layoutType = LayoutType.Custom;
            var formInvoiceParams = FormPrintingParams.OfType<FormInvoiceParams>().FirstOrDefault();
            // Invoice parameters take precedence, and purchase parameters are only read when there
            // are none. For example, a TimeBilling invoice maps to Timesheet and a Spend purchase
            // maps to Spend.
            if (formInvoiceParams != null)
            {
                switch (formInvoiceParams.InvoiceType)
                {
                    case FormInvoiceType.Item:
                        layoutType = LayoutType.Item;
                        break;
                    case FormInvoiceType.Professional:
                        layoutType = LayoutType.Professional;
                        break;
                    case FormInvoiceType.Service:
                        layoutType = LayoutType.Service;
                        break;
                    case FormInvoiceType.TimeBilling:
                        layoutType = LayoutType.Timesheet;
                        break;
                }
            }
            else
            {
                var formPurchaseParams = FormPrintingParams.OfType<FormPurchaseParams>().FirstOrDefault();
                if (formPurchaseParams != null)
                {
                    switch (formPurchaseParams.PurchaseType)
                    {
                        case FormPurchaseType.Spend:
                            layoutType = LayoutType.Spend;
                            break;
                        case FormPurchaseType.Item:
                            layoutType = LayoutType.Item;
                            break;
                        case FormPurchaseType.Service:
                            layoutType = LayoutType.Service;
                            break;
                    }
                }
            }

            return layoutType;
        }

        protected ICustomEmailContent GetCustomEmailContent()
        {
            return _customEmailContent;
        }

        public EmailResourceType GetEmailResourceType()
        {
            if (_emailResourceType != default(EmailResourceType))
            {
                return _emailResourceType;
            }

            // Invoice parameters are checked first, so a sale wins over a purchase when both are
            // present. With neither, the default enum value is returned.
            var invoiceFormParameters = FormPrintingParams.OfType<FormInvoiceParams>().FirstOrDefault();
            if (invoiceFormParameters != null)
            {
                _emailResourceType = GetResourceTypeFromFromSaleFormStatus(invoiceFormParameters.InvoiceStatus);
                return _emailResourceType;
            }

            var purchaseFormParameters = FormPrintingParams.OfType<FormPurchaseParams>().FirstOrDefault();
            if (purchaseFormParameters != null)
            {
                _emailResourceType = GetResourceTypeFromFromPurcahseFormStatus(purchaseFormParameters.PurchaseStatus);
            }
            
            return _emailResourceType;
        }

        private EmailResourceType GetResourceTypeFromFromSaleFormStatus(FormInvoiceStatus formStatus)
        {
            // Order and Invoice map directly, and every other sale status, not only Quote, gives
            // SalesQuote.
            switch (formStatus)
            {
                case FormInvoiceStatus.Order:
                    return EmailResourceType.SalesOrder;
                case FormInvoiceStatus.Invoice:
                    return EmailResourceType.SalesInvoice;
                default:
                    return EmailResourceType.SalesQuote;
            }
        }

        private EmailResourceType GetResourceTypeFromFromPurcahseFormStatus(FormPurchaseStatus formStatus)
        {
            // Bill and Order map directly, and every other purchase status gives PurchaseQuote.
            switch (formStatus)
            {
                case FormPurchaseStatus.Bill:
                    return EmailResourceType.PurchaseBill;
                case FormPurchaseStatus.Order:
                    return EmailResourceType.PurchaseOrder;
                default:
                    return EmailResourceType.PurchaseQuote;
            }
        }
        
        /// <summary>
        /// SMS is offered only for sales invoices in an online file with online email turned on in
        /// company preferences.
        /// </summary>
        public bool UseSmsFeature => IsOnlineFile && Context.CompanyPreferences.IsOnlineEmail &&
            GetEmailResourceType() == EmailResourceType.SalesInvoice;

        public bool IsShowSecureInvoicingUnregistrationWarning
        {
            get
            {
                // The warning needs an online file, a sales invoice and no online-payments
                // registration. It also needs a grace-period end date and the ShareEmail setting.
                var result = IsOnlineFile && GetEmailResourceType() == EmailResourceType.SalesInvoice
                                          && Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.NotRegistered;

                if (result)
                {
                    var gracePeriodEndDate = Context.InvoiceControls.GracePeriodEndDate;

                    if (gracePeriodEndDate != null && gracePeriodEndDate.HasValue && Context.InvoiceControls.ShareEmail)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsShowSecureInvoicingInProgressWarning
        {
            get
            {
                var result = IsOnlineFile && GetEmailResourceType() == EmailResourceType.SalesInvoice
                                          && Context.OnlineRegistration.OnlinePaymentsRegistrationStatus ==
                                          OnlinePaymentsRegistrationStatus.Registered;

                // A registered file sees the in-progress warning only before the grace period
                // ends. An unknown answer from the helper, meaning null, counts as false.
                return result && SecureInvoicingHelper.IsBeforeGracePeriodEndDate().GetValueOrDefault();
            }
        }

        public string PdfFileName
        {
            get
            {
                return PdfFileNameHelper.Generate(FormCategory, FormPrintingParams, _eventid);
            }
        }

        public IDictionary<int, IAddress> CardAddressList
        {
            get
            {
                // Gives null when no card is loaded. GetEmailAddressNamesList checks for that and
                // returns an empty list.
                return EmailCard?.BusinessObject.Addresses;
            }
        }

        public EmailResourceType EmailResourceType => GetEmailResourceType();

        public IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper => _rbaSurchargeRemovalHelper ??= 
            new RbaSurchargeRemovalHelper(Context);

        /// <summary>
        /// The conditions short-circuit, so the helper is created only for sales invoices with
        /// online payment enabled.
        /// </summary>
        public bool ShouldShowEmailRbaAwarenessBanner => EmailResourceType == EmailResourceType.SalesInvoice &&
                                                         OnlinePaymentMethodEnabled &&
                                                         RbaSurchargeRemovalHelper.ShouldShowRbaAwarenessMessage();

        public bool IsSmartEmail => NotificationHelper.IsSmartEmail;

        public bool UseSms { get; set; }

        public string ToPhoneNumber { get; set; }

        /// <summary>
        /// Built from Context on first use unless a helper was passed to the constructor.
        /// InvoiceGuid and the other fields set in SendEmail stay on this one instance.
        /// </summary>
        private NotificationHelper NotificationHelper
        {
            get
            {
                if (_notificationHelper == null)
                {
                    _notificationHelper = new NotificationHelper(Context);
                }

                return _notificationHelper;
            }
        }

        public void RedirectToSecureInvoicingUpgradeSite(string trackingSource)
        {
            SecureInvoicingHelper.RedirectToUpgradeToSecureInvoicing(trackingSource);
        }

        public void RedirectToIdVerificationSite(string trackingSource)
        {
            // The helper returns an action, and that action is invoked at once to open the page.
            SecureInvoicingHelper.RedirectToIdVerificationPage(trackingSource)();
        }

        public void TrackAttachmentsSizeExceeded()
        {
            var correctTransactionGuid = GetCorrectTransactionGuid();
            // Reads each file's length from disk. FileInfo.Length throws FileNotFoundException for
            // a path that no longer exists, and the loop needs _attachments to be non-null.
            foreach (var att in _attachments)
            {
                var fileSize = DocumentHelper.ConvertFileSizeToKb(new FileInfo(att).Length.ToString());
                var fileType = Path.GetExtension(att);
                _trackingHelper.Value.TrackAttachmentsExceedSizeLimit(fileSize, fileType, correctTransactionGuid);
            }
        }

        public bool IsMultipleAttachmentFeatureEnabled { get; set; }

        public bool IsFileTypeWhitelistingFeatureEnabled { get; set; }


        public List<string> Attachments => _attachments ??= new List<string>();
        public List<IDocument> AutoAttachedDocuments => _autoAttachedDocuments ??= new List<IDocument>();


        /// <summary>
        /// The first attachment creates the list. Later ones are added only when the list is empty
        /// or multiple attachments are enabled; otherwise they are ignored without notice.
        /// </summary>
        public void AddAttachment(string attachment)
        {
            if (_attachments == null)
            {
                _attachments = new List<string> { attachment };
                return;
            }

            if (!HasAttachment || IsMultipleAttachmentFeatureEnabled)
            {
                _attachments.Add(attachment);
            }
        }

        public bool HasAttachment => _attachments != null && _attachments.Any();

        public void RemoveAttachment(int index)
        {
            if (!HasAttachment)
            {
                return;
            }

            // An out-of-range index is ignored. The index refers to _attachments, so it must match
            // the order in which paths were added.
            if (index >= 0 && index < _attachments.Count)
            {
                var attachmentPath = _attachments[index];

                // Comparing the path to the remaining auto-attached copies without regard to case
                // marks the removal as an auto-attached document. It is then tracked with the file
                // size read from disk and dropped from that list, so it is not sent.
                if (_remainingAutoAttachedDocuments?.Any(att => att.Equals(attachmentPath, StringComparison.InvariantCultureIgnoreCase)) == true)
                {
                    var fileInfo = new FileInfo(attachmentPath);
                    var fileSize = DocumentHelper.ConvertFileSizeToKb(fileInfo.Length.ToString());
                    var fileType = Path.GetExtension(attachmentPath);
                    var transactionGuid = GetCorrectTransactionGuid();
                    _trackingHelper.Value.TrackAutoAttachedDocumentsRemoved(fileSize,fileType, transactionGuid);
                    _remainingAutoAttachedDocuments.Remove(attachmentPath);
                }
                _attachments.RemoveAt(index);
            }
        }
        
        public void FilterRemainingAutoAttachedDocuments()
        {
            // Takes a snapshot. Attachments added after this call are not counted as
            // auto-attached, and with no attachments the list becomes empty instead of staying
            // null.
            if (_attachments is null || !_attachments.Any())
            {
                _remainingAutoAttachedDocuments = new List<string>();
                return;
            }
            _remainingAutoAttachedDocuments = new List<string>(_attachments);
        }

        /// <summary>
        /// The size is in bytes, read from disk for every path on each access. It needs
        /// _attachments to be non-null and every file to exist.
        /// </summary>
        public long TotalAttachmentsSize => _attachments.Sum(a => new FileInfo(a).Length);       

        private void IdentifyPaymentInfo(string emailBody)
        {
            // The first printing parameter's record id is used, and the related-id list is empty
            // when there is no parameter or id.
            var lastRecordId = FormPrintingParams?.FirstOrDefault()?.RecordId;
            var lastRecordIds = lastRecordId.HasValue ? new List<int>() {lastRecordId.Value} : new List<int>();
            // Three resources, the document, the email body and the layout name, each get a new
            // random id and share the same related record ids. The document resource carries no
            // content.
            var paymentResources = new List<IPaymentIdentificationResource>
            {
                new PaymentIdentificationResource
                {
                    ResourceId = Guid.NewGuid().ToString(), ResourceType = PaymentResourceType.Document,
                    ContentType = ResourceContentType.Text, RelatedRecordIds = lastRecordIds
                },
                new PaymentIdentificationResource
                {
                    ResourceId = Guid.NewGuid().ToString(), ResourceType = PaymentResourceType.Email,
                    ContentType = ResourceContentType.Text, Content = emailBody, RelatedRecordIds = lastRecordIds
                },
                new PaymentIdentificationResource
                {
                    ResourceId = Guid.NewGuid().ToString(), ResourceType = PaymentResourceType.Layout,
                    ContentType = ResourceContentType.Text, Content = SelectedForm.FormTemplateName,
                    RelatedRecordIds = lastRecordIds
                }
            };
            var paymentContainer = new PaymentIdentificationContainer()
                {
                    Operation = PaymentIdentificationOperation.Identify.ToString(),
                    Source = OperationSourceType.Email,
                    Resources = paymentResources
                };
            // The identification result is not used here.
            PaymentIdentificationHelper.GetPaymentIdentificationResult(paymentContainer);
        }

        public Task IdentifyPaymentAsync(string emailBody)
        {
            // The work runs on a thread-pool task and every exception is swallowed, so a failed
            // identification never reaches the sender. The lambda returns an already-completed
            // Task, so waiting on the returned task is enough.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // Identification runs only when the helper allows it and the email is for a
                    // sales invoice.
                    if (!PaymentIdentificationHelper.ShouldIdentifyPayment() ||
                        GetEmailResourceType() != EmailResourceType.SalesInvoice)
                    {
                        return Task.CompletedTask;
                    }

                    IdentifyPaymentInfo(emailBody);
                }
                catch
                {
                    // ignored
                }

                return Task.CompletedTask;
            });
        }

        private bool IsPartPaymentInvoiceEmail()
        {
            if (GetEmailResourceType() != EmailResourceType.SalesInvoice)
            {
                return false;
            }
            // A sale that is not an invoice gives null schedules here, and so no part payment.
            var schedules = (_lastSalesSaved as ISaleEvent)?.PaymentSchedules;
            var hasPaymentSchedule = schedules != null && schedules.Count > 0;
            return hasPaymentSchedule;
        }

        private (bool OverduedStatus, string FormattedNeedToPayAmount) GetOverdueStatusAndFormattedNeedToPayAmount()
        {
            if (!IsPartPaymentInvoiceEmail())
            {
                return (false, "");
            }
            
            var schedules = (_lastSalesSaved as ISaleEvent).PaymentSchedules;
            // Schedules with Pending status are left out, and the rest are ordered by installment
            // number. The query is deferred and runs again on each use.
            var activeSchedules =
                schedules.Where(s => s.ScheduleStatus != InvoicePaymentScheduleStatus.Pending).OrderBy(s => s.InstallmentNumber);
            
            // default
            if(activeSchedules.Count() == 0)
            {
                // When every schedule is Pending, nothing is overdue and zero is shown in currency
                // format.
                return (false, decimal.Zero.ToString("C2"));
            }
            
            var today = DateTime.Today.Date;
            
            // case 1. detect whether has overdue schedules or not. this is the major case
            // 1.1 check last schedule for case of fully overdued,
            var lastSchedule = activeSchedules.LastOrDefault();
            // If the last active installment is past due, everything still owed on all active
            // installments is due. For example, two schedules with 100 owed and 40 received, then
            // 100 owed and 0 received, give (true, 160.00 in currency format).
            if (lastSchedule.DueDate.HasValue && lastSchedule.DueDate.Value.Date < today)
            {
                var totalAmount = 
                    activeSchedules.Sum(ps => ps.ReceivableAmount - ps.ReceivedAmount);
                return (true, totalAmount.ToString("C2"));

            }

            // 1.2 check the overdued from first
            var lastOverdueScheduleNumber = 0;
            // Walks installments with due dates in order and stops at the first one due today or
            // later. It records the last past-due installment number seen before that point, and
            // undated installments are skipped.
            foreach (var schedule in activeSchedules.Where(s => s.DueDate.HasValue))
            {
                if (schedule.DueDate.Value.Date >= today)
                {
                    break;
                }

                lastOverdueScheduleNumber = schedule.InstallmentNumber;
            }

            // With nothing overdue, only the first active installment's outstanding amount is
            // shown and the overdue flag is false.
            if (lastOverdueScheduleNumber == 0)
            {
                var firstSchedule = activeSchedules.FirstOrDefault();
                var amount = (firstSchedule.ReceivableAmount - firstSchedule.ReceivedAmount).ToString("C2");
                return (false, amount);
            }
            
            // case 2. has overdue schedules, calculate the need to pay amount.
            {
                // Sums what is owed on every active installment up to the last overdue one. For
                // example, installments 1 and 2 past due with 60 and 100 owed, and installment 3
                // not yet due, give (true, 160.00 in currency format).
                var chosenAmount = activeSchedules
                    .Where(s => s.InstallmentNumber <= lastOverdueScheduleNumber)
                    .Sum(s => s.ReceivableAmount - s.ReceivedAmount);
                
                var formattedNeedToPayAmount = chosenAmount.ToString("C2");
                return (true, formattedNeedToPayAmount);
            }
        }

        public void InitPhoneNumbers()
        {
            // Phone numbers are collected only for sales emails, and only when the loaded card has
            // at least one address.
            if (FormCategory != FormCategories.SalesAndIncome)
            {
                return;
            }

            var addressIsEmpty = !(EmailCard?.BusinessObject?.Addresses?.Count > 0);
            if (addressIsEmpty) { return; }

            var phoneNumbers = new List<string>();
            // The three phone fields of the card's Address are checked in order, and only those
            // matching the mobile pattern are kept. PhoneNumbers is then replaced with that list,
            // which may be empty.
            if (IsValidAuPhoneNumber(EmailCard?.Address?.Phone01))
            {
                phoneNumbers.Add(EmailCard?.Address?.Phone01);
            }

            if (IsValidAuPhoneNumber(EmailCard?.Address?.Phone02))
            {
                phoneNumbers.Add(EmailCard?.Address?.Phone02);
            }

            if (IsValidAuPhoneNumber(EmailCard?.Address?.Phone03))
            {
                phoneNumbers.Add(EmailCard?.Address?.Phone03);
            }

            PhoneNumbers = phoneNumbers;
        }
    }
}
