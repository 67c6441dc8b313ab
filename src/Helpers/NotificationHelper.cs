/*
 * Sends documents and messages to customers or suppliers by one of two routes. When online email
 * is available (IsSmartEmail), the details are queued through the notification provider. Otherwise
 * a PDF is rendered into the temp folder and passed, with any attachments, to the first working
 * native email client. The local route runs through TrackAndPerformSendEmailLocally, which first
 * checks the company contact email for invoices, then records telemetry before and after the send.
 * Per-instance flags remember a declined contact-email warning and an already shown client-failure
 * alert, so each is shown at most once for this helper's lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Constants;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Entities.Preferences;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.EmailLog;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Contracts;
using VALNEVIK.Huxley.Contracts.Persistence;
using VALNEVIK.Huxley.LiveServices.Entities.Notification;
using VALNEVIK.Huxley.LiveServices.Entities.Reprint;
using VALNEVIK.Huxley.LiveServices.Services;
using VALNEVIK.Huxley.LiveServices.Services.Entities.Notification;
using VALNEVIK.Huxley.LiveServices.Services.Exception;
using VALNEVIK.Huxley.LiveServices.Services.Messages;
using VALNEVIK.Huxley.MsOffice.Integration.OutlookEmail;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.Contracts.Entities.Invoice;
using RFFactory = VALNEVIK.Huxley.RF.Framework.RFFactory;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Common;
using VALNEVIK.Huxley.UI.Common.Enums;
using VALNEVIK.Huxley.UI.Common.Enums.FormTemplates;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.Common.UIActions.Document;
using VALNEVIK.Huxley.UI.Common.ViewInfo;
using VALNEVIK.Huxley.UI.Common.ViewInfo.Business.Invoice;
using VALNEVIK.Huxley.UI.Common.ViewInfo.Document;
using VALNEVIK.Huxley.UI.Controllers.Extensions;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.FormTemplates;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Service.Conversion;
using VALNEVIK.Huxley.UI.Common.ViewInfo.Lite.Interface;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    /// <summary>
    /// Helper for notification, for send document or message to customer/supplier
    /// </summary>
    public class NotificationHelper : INotificationHelper
    {
        #region Fields
        /// <summary>
        /// the email provider list
        /// </summary>
        private readonly List<INativeEmailProvider> _emailProviderList = new List<INativeEmailProvider>();

        /// <summary>
        /// The forms factory
        /// </summary>
        private IFormsFactory _formsFactory;
        
        /// <summary>
        /// The email provider
        /// </summary>
        private INativeEmailProvider _emailProvider;

        /// <summary>
        /// the pdf generated flag
        /// </summary>
        private bool _pdfGeneratedSucceed;

        /// <summary>
        /// Checks that a form template exists and prompts the user when it does not; a
        /// PreSendEmailHelper is used when none is injected.
        /// </summary>
        private readonly IPreSendEmailHelper _helper;
        /// <summary>
        /// Receives invoice email outcomes and the embedded-HTML, URL and new-client attempt
        /// metrics.
        /// </summary>
        private readonly ITelemetryTracker _telemetryTracker;
        /// <summary>
        /// Created on first use by NotificationProvider when none was injected, so the constructor
        /// does not have to build it.
        /// </summary>
        private IValnevikNotificationProvider _valnevikNotificationProvider;
        /// <summary>
        /// Keyed by the exact runtime type of the email provider; BodyHelper falls back to a plain
        /// EmailBodyHelper for any type not listed here.
        /// </summary>
        private readonly IDictionary<Type, EmailBodyHelper> _bodyHelperMap;

        // Fields for button text when a valid contact email is invalid or missing.
        private const string AddEmailButtonText = "&Add email";
        /// <summary>
        /// The two button captions are passed to the contact-email warning together with an empty
        /// middle caption.
        /// </summary>
        private const string SendAnywayButtonText = "&Send anyway";
        /// <summary>
        /// Set once the contact-email warning ends in the continue branch; after that, invoice
        /// sends on this instance skip the check.
        /// </summary>
        private bool _ignoreInvalidContactEmail;
        /// <summary>
        /// Ensures the client-failure alert appears only once per instance; later failures with the
        /// same code are swallowed silently.
        /// </summary>
        private bool _hasShownNewOutlookAlert;

        #region Telemetry

        /// <summary>
        /// Lazy because the collection is built from the UI context, and only the telemetry methods
        /// that read it need it.
        /// </summary>
        private Lazy<TrackableMetricsCollection> _metrics;
        /// <summary>
        /// Sends the per-attachment size and type metrics for auto-attached documents.
        /// </summary>
        private readonly IAttachmentsTracker _attachmentsTracker;

        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationHelper" /> class.
        /// </summary>
        /// <param name="emailProviderList">The email provider list.</param>
        public NotificationHelper(IEnumerable<INativeEmailProvider> emailProviderList, IUIContext context, IPreSendEmailHelper helper = null, ITelemetryTracker tracker = null, IAttachmentsTracker attachmentsTracker = null, IValnevikNotificationProvider valnevikNotificationProvider = null)
        {
            // Assigned first because the default telemetry tracker, the metrics factory and both
            // body helpers below read the context.
            _context = context;
            _helper = helper ?? new PreSendEmailHelper();
            // Telemetry is enabled only when a config exists and turns it on; a null context
            // yields a tracker with no version and telemetry off.
            _telemetryTracker = tracker ??
                                new TelemetryTracker(context?.CloudContext?.HuxleyVersion, context?.Config != null && context.Config.IsTelemetryEnabled);
            _attachmentsTracker = attachmentsTracker ?? new AttachmentsTracker(_telemetryTracker);
            // The factory lambda runs on the first read of _metrics.Value, using whatever _context
            // holds at that moment.
            _metrics = new Lazy<TrackableMetricsCollection>(() => _telemetryTracker.CreateCollection(_context));
            _valnevikNotificationProvider = valnevikNotificationProvider;

            // Provider order is kept as given, which matters because EmailProvider picks the first
            // one whose client check passes; a null or empty list throws.
            if (emailProviderList != null && emailProviderList.Any())
                _emailProviderList.AddRange(emailProviderList);
            else
                throw new Exception("At least one email provider is needed");

            // Map of providers to their bodyhelper class, mantained here rather than in EmailBodyHelper for
            // code maintainability, so each provider is maintained with its helper class
            _bodyHelperMap = new Dictionary<Type, EmailBodyHelper> {
                {typeof(OutlookEmailProvider), new OutlookBodyHelper(_context)},
                {typeof (Huxley.UI.Utilities.MapiEmailProvider), new MapiBodyHelper(_context)}
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationHelper"/> class.
        /// </summary>
        public NotificationHelper(IUIContext context) : this(new List<INativeEmailProvider> { new OutlookEmailProvider(), new Huxley.UI.Utilities.MapiEmailProvider() }, context)
        {
        }

        #endregion

        /// <summary>
        /// Gets the email provider list.
        /// </summary>
        /// <value>The email provider list.</value>
        public IEnumerable<INativeEmailProvider> EmailProviderList => _emailProviderList;

        /// <summary>
        /// Gets a value indicating whether this instance is smart email.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is smart email; otherwise, <c>false</c>.
        /// </value>
        public bool IsSmartEmail =>
            _context.CanUseSmartInvoicing() &&
            _context.Connection.IsCloudConnection &&
            _context.CompanyPreferences.IsOnlineEmail;

        /// <summary>
        /// Gets the forms factory.
        /// </summary>
        /// <value>The forms factory.</value>
        private IFormsFactory FormsFactory
        {
            get
            {
                // Created on first access so the PDF event handler is attached exactly once per
                // instance, however many PDFs are generated.
                if (_formsFactory == null)
                {
                    _formsFactory = RFFactory.GetFormsFactory();
                    // The handler copies the success flag into _pdfGeneratedSucceed, which
                    // GeneratePdfForm reads after starting generation.
                    _formsFactory.PdfGenerated += formsFactory_PdfGenerated;
                }
                return _formsFactory;
            }
        }
        /// <summary>
        /// The rest of the helper reads this for connection, licence, preferences, region and
        /// feature checks.
        /// </summary>
        private IUIContext _context { get; set; }

        #region Current email provider
        /// <summary>
        /// Gets or sets the email provider.
        /// </summary>
        /// <value>The email provider.</value>
        public INativeEmailProvider EmailProvider
        {
            get
            {
                // The detection result is cached; only a value set through the setter, or null,
                // makes it run again.
                if (_emailProvider == null)
                {
                    // With the default constructor, Outlook is tried before MAPI, so MAPI is used
                    // only when the Outlook client check fails.
                    _emailProvider = _emailProviderList.FirstOrDefault(eProvider => eProvider.CheckEmailClient());
                    if (_emailProvider == null)
                    {
                        // Raised when no provider reports a usable client; the send methods do not
                        // catch this exception type.
                        throw new HuxleyServiceException(ExceptionCodes.HUXLEY_100066_NoEmailClientAvailable, "No Email Client Available");
                    }
                }

                return _emailProvider;
            }

            set { _emailProvider = value; }
        }

        #endregion

        #region InvoiceInformation
        /// <summary>
        /// Gets or sets the invoice.
        /// </summary>
        /// <value>The invoice.</value>
        public Guid InvoiceGuid { private get; set; }

        /// <summary>
        /// Gets or sets the invoice number.
        /// </summary>
        /// <value>The invoice number.</value>
        public int InvoiceNumber { private get; set; }

        /// <summary>
        /// Gets or sets a boolean to indicate whether email has payment information enabled.
        /// </summary>
        public bool CanPayInvoice { get; set; }
        #endregion

        private EmailBodyHelper BodyHelper
        {
            get
            {
                var providerType = EmailProvider.GetType();
                // A provider whose type is not in the map, including a subclass of a mapped type,
                // gets a new generic helper on every call.
                return !_bodyHelperMap.ContainsKey(providerType) ? new EmailBodyHelper(_context) : _bodyHelperMap[providerType];
            }
        }

        /// <summary>
        /// Built on first use with a null second argument and kept for later calls.
        /// </summary>
        private IValnevikNotificationProvider NotificationProvider => _valnevikNotificationProvider ?? (_valnevikNotificationProvider = new ValnevikNotificationProvider(_context, null));

        #region Helpers

        private string GetEmailBody(EmailBodyInformation emailBodyInfo)
        {
            // Every local send wraps its plain body through this, so the body style follows
            // whichever email client was selected.
            return BodyHelper.PrepareHTMLBody(emailBodyInfo);
        }

        /// <summary>
        /// Wraps one recipient's details into a single-item list for the queue; categories become
        /// enum names, so None becomes the string "None".
        /// </summary>
        private bool SendSingleNotification(string emailAddresses, string subject, string body,
            EmailResourceType resourceType, IEnumerable<IAttachmentContent> attachments, Guid? entityUid,
            string documentNumber = null, string formTemplateName = null,
            LayoutType layoutType = LayoutType.NotSet, string filename = null,
            FormCategories category = FormCategories.None, FormSubCategories subCategory = FormSubCategories.None,
            bool useSms = false, string toName = null, string toPhoneNumber = null, string formattedAmount = null, bool isPartPayment = false, bool hasOverdueInstallment = false)
        {
            var notificationDetails = new List<NotificationDetail>
            {
                new NotificationDetail(
                    entityUid,
                    attachments,
                    documentNumber,
                    layoutType,
                    resourceType,
                    filename,
                    formTemplateName,
                    body,
                    subject,
                    emailAddresses,
                    category.ToString(),
                    subCategory.ToString(),
                    useSms,
                    toName,
                    toPhoneNumber,
                    formattedAmount, isPartPayment, hasOverdueInstallment
                )
            };

            // Null email properties are passed because single sends carry none.
            return SendNotification(notificationDetails, null);
        }

        /// <summary>
        /// Sends the notifications to the notification queue.
        /// </summary>
        public bool SendNotification(IEnumerable<NotificationDetail> notificationDetails,
            IDictionary<string, object> emailProperties)
        {
            // Computed before the try block so the exception handler knows whether an SMS was
            // requested if any detail asked for one.
            var useSms = notificationDetails.Any(x => x.UseSMS.GetValueOrDefault(false));
            try
            {
                var notificationDetail = notificationDetails.FirstOrDefault();

                // Only the first detail's template is checked; category strings that do not parse
                // fall back to None before the lookup.
                if (notificationDetail != null &&
                    !string.IsNullOrEmpty(notificationDetail.TemplateName) &&
                    !_helper.FoundFormDefinitionTemplate(
                        notificationDetail.TemplateCategory.ToEnumValue<FormCategories>(FormCategories.None),
                        notificationDetail.TemplateSubCategory.ToEnumValue<FormSubCategories>(FormSubCategories.None),
                        notificationDetail.TemplateName))
                {
                    // After the user is told the template is missing, nothing is queued and false
                    // is returned.
                    _helper.PromptUserWhenSendingNotFoundFormDefinitionTemplate(notificationDetail.TemplateCategory);

                    return false;
                }

                return NotificationProvider.SendNotificationToQueue(notificationDetails, emailProperties);
            }
            catch (HuxleyLiveServicesException huxleyEx)
            {
                // Live-service failures are reported to the user and end as a false result; other
                // exception types pass on to the caller.
                ExceptionHandler.Handle(huxleyEx, useSms);
            }
            return false;
        }

        private IEmailExceptionHandler _exceptionHandler;

        /// <summary>
        /// Created on first use and reused for every later failure.
        /// </summary>
        private IEmailExceptionHandler ExceptionHandler => _exceptionHandler ?? (_exceptionHandler = new EmailExceptionHandler());

        /// <summary>
        /// Sends a message with no generated form; invoice number, layout and form name stay unset
        /// in the body information here.
        /// </summary>
        public bool SendMessageWithoutForm(string to, string subject, string body, EmailResourceType resourceType,
            string documentNumber, IEnumerable<IAttachmentContent> attachments, bool useSms = false,
            string toName = null, string toPhoneNumber = null, string formattedInvoiceAmount = null)
        {
            // Online email skips the native client, the PDF and the contact-email check, and
            // queues the message with no entity id or template.
            if (IsSmartEmail)
            {
                return SendSingleNotification(to, subject, body, resourceType, attachments, null, documentNumber,
                    null, LayoutType.NotSet, null, FormCategories.None, FormSubCategories.None, useSms, toName,
                    toPhoneNumber, formattedInvoiceAmount);
            }

            // Get the data file guid of the present company
            Guid? companyDataFileId = _context.CompanyLicence.DataFileGuid;

            try
            {
                // The send is passed as a delegate so TrackAndPerformSendEmailLocally can run its
                // contact check and telemetry around it.
                return TrackAndPerformSendEmailLocally(() => EmailProvider.SendMessage(to, subject, GetEmailBody(new EmailBodyInformation
                {
                    EmailBody = body,
                    EmailResourceType = resourceType,
                    CanPayInvoice = CanPayInvoice
                }), resourceType, documentNumber, attachments),
                    resourceType, companyDataFileId, InvoiceGuid, body);
            }
            catch (HuxleyApplicationException hae)
            {
                // Application errors that HandleApplicationException neither shows nor rethrows
                // end as a false result below.
                HandleApplicationException(hae, resourceType);
            }
            return false;
        }

        /// <summary>
        /// Sends a message along with a print form to a customer via the native email client.
        /// </summary>
        /// <param name="parameters">Structure containing all the parameters required to send an email with Form attachment.</param>
        public bool SendMessageWithForm(MessageWithFormParameters parameters)
        {
            var to = parameters.To;
            var subject = parameters.Subject;
            var body = parameters.Body;
            var pdfFileName = parameters.PdfFileName;
            var resourceType = parameters.ResourceType;
            var formTemplateDefinition = parameters.FormTemplateDefinition;
            var formPrintingParams = parameters.FormPrintingParams;
            var attachments = parameters.Attachments;
            var entityUid = parameters.EntityUid;
            var layoutType = parameters.LayoutType;
            var documentNumber = parameters.DocumentNumber;
            var useSms = parameters.UseSms;
            var toName = parameters.ToName;
            var toPhoneNumber = parameters.ToPhoneNumber;
            var formattedAmount = parameters.FormattedAmount;
            var autoAttachments = parameters.AutoAttachments;
            var isPartPayment = parameters.IsPartPayment;
            var hasOverdueInstallment = parameters.HasOverdueInstallment;

            // Each tuple's first item marks whether one address passed validation; a single
            // failure stops both send routes before anything is tracked or sent.
            if (!AreValidEmailAddresses(parameters.To).All(a => a.Item1))
                return false;

            try
            {
                if (IsSmartEmail)
                {
                    // Auto-attachments are tracked before sending on both routes, so they are
                    // counted even if the send then fails.
                    if (parameters.AutoAttachments != null && parameters.AutoAttachments.Any())
                    {
                        foreach (var autoAttachment in parameters.AutoAttachments)
                        {
                            TrackAutoAttachedDocumentSentWithEmail(parameters.ResourceType, autoAttachment);
                        }
                    }
                    // The online route passes the template name and categories rather than a
                    // generated PDF, and goes on to SendNotification's own template check.
                    return SendSingleNotification(to, subject, body, resourceType, attachments, entityUid,
                        documentNumber, formTemplateDefinition.FormTemplateName,
                        layoutType, pdfFileName, formTemplateDefinition.TemplateInfo.Category, formTemplateDefinition.TemplateInfo.SubCategory,
                        useSms, toName, toPhoneNumber, formattedAmount, isPartPayment, hasOverdueInstallment);
                }

                // The local route checks the template itself because it must render the PDF before
                // any email client opens.
                if (!_helper.FoundFormDefinitionTemplate(formTemplateDefinition.TemplateInfo.Category, formTemplateDefinition.TemplateInfo.SubCategory, formTemplateDefinition.FormTemplateName))
                {
                    _helper.PromptUserWhenSendingNotFoundFormDefinitionTemplate(formTemplateDefinition.TemplateInfo.Category.ToString());

                    return false;
                }

                // Uses the null-conditional operator, so a missing licence gives a null data file
                // id in telemetry instead of an exception.
                Guid? companyDataFileId = _context.CompanyLicence?.DataFileGuid;

                // Generate the pdf file
                var fullPdfFileName = GetTempFilename(pdfFileName);
                // If generation fails, the user is told and no email is sent.
                if (!GeneratePdfForm(fullPdfFileName, formTemplateDefinition, formPrintingParams, ref attachments))
                {
                    // The message box is shown here and false is returned without opening the
                    // email client.
                    MessageBoxAlert.Show(MessageBoxAlertType.Warning, "The document PDF could not be created, so the email was not sent.", "Email error", null);
                    return false;
                }

                if (autoAttachments != null && autoAttachments.Any())
                {
                    foreach (var autoAttachment in autoAttachments)
                    {
                        // Reads each file's size from disk, so a missing auto-attachment raises
                        // FileNotFoundException and lands in the catch below.
                        TrackAutoAttachedDocumentSentWithEmail(resourceType, autoAttachment);
                    }
                }

                // Attachments now start with the generated PDF, followed by the caller's extra
                // attachments.
                return TrackAndPerformSendEmailLocally(() => EmailProvider.SendMessage(to, subject,
                    GetEmailBody(new EmailBodyInformation
                    {
                        EmailBody = body,
                        EmailResourceType = resourceType,
                        InvoiceNumber = InvoiceNumber,
                        LayoutType = layoutType,
                        FormName = formTemplateDefinition.FormTemplateName,
                        CanPayInvoice = CanPayInvoice
                    }),
                    resourceType, documentNumber, attachments),
                    resourceType, companyDataFileId, InvoiceGuid, body);
            }
            catch (FileNotFoundException)
            {
                // With attachments present, the missing file is reported using the first
                // attachment; on the local route that is the generated PDF.
                if (attachments != null && attachments.Any())
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Warning, $"Attachment: {attachments.First()} cannot be found.", "Attachment error", null);
                    return false;
                }
                else
                {
                    // With no attachments, the missing file is not an attachment, so the exception
                    // goes back to the caller.
                    throw;
                }
            }
            catch (HuxleyLiveServicesException huxleyEx)
            {
                // Passes false for SMS even when the parameters requested SMS.
                ExceptionHandler.Handle(huxleyEx, false);
            }
            catch (HuxleyApplicationException hae)
            {
                HandleApplicationException(hae, resourceType);
            }

            return false;
        }

        /// <summary>
        /// Records one metric per auto-attached file: transaction type, size in KB, file extension
        /// and the current InvoiceGuid.
        /// </summary>
        private void TrackAutoAttachedDocumentSentWithEmail(EmailResourceType resourceType, IAttachmentContent attachmentContent)
        {
            var filePath = attachmentContent.ContentLocation;
            // The byte length goes through ToString into the KB converter; a missing file makes
            // FileInfo.Length throw FileNotFoundException.
            var fileSize = DocumentHelper.ConvertFileSizeToKb(new FileInfo(filePath).Length.ToString());
            var fileExtension = Path.GetExtension(filePath);
            
            var metricCollection = new TrackableMetricsCollection();
            metricCollection.Include("TRANSACTION_TYPE", resourceType.ToString());
            metricCollection.Include("FILE_SIZE_IN_KB", fileSize);
            metricCollection.Include("FILE_TYPE", fileExtension);
            metricCollection.Include("TRANSACTION_UID", InvoiceGuid.ToString());

            _attachmentsTracker.Track(metricCollection, "EmailSentWithAttachments");
        }

        private void TrackEmailInvoiceViaOutlook(EmailResourceType resourceType, Guid? companyDataFileId, Guid? invoiceId,
            ActionStatus actionStatus)
        {
            // Only invoices are tracked; every other resource type returns without sending
            // telemetry.
            if (resourceType != EmailResourceType.Invoice) return;

            // Always recorded as a native-client send with SMS unchecked, since only the local
            // route calls this.
            var emailTrackingModel = new EmailInvoiceTrackableModel
            {
                CompanyDataFileId = companyDataFileId,
                InvoiceId = invoiceId,
                EmailMethod = EmailMethods.Native,
                ActionStatus = actionStatus,
                IsSmsNotificationChecked = false
            };

            _telemetryTracker.TrackEmailInvoice(emailTrackingModel);
        }

        /// <summary>
        /// Gets the name of the temp file.
        /// </summary>
        /// <returns>The temp file full name.</returns>
        private string GetTempFilename(string pdfFileName)
        {
            // check if file already exists in temp folder otherwise create it
            var fullPdfFileName = Path.Combine(Path.GetTempPath(), pdfFileName);
            try
            {
                // An existing file with the same name is deleted so the new PDF can reuse the
                // name.
                if (File.Exists(fullPdfFileName))
                    File.Delete(fullPdfFileName);
            }
            catch (Exception)
            {
                //Get proper filename if filename already exist
                fullPdfFileName = GetAvailableFileName(pdfFileName);
            }

            return fullPdfFileName;
        }

        /// <summary>
        /// Determines whether the emailAddresses are valid or not.
        /// </summary>
        /// <param name="emailAddresses">The email addresses.</param>
        /// <returns>
        /// 	<c>true</c> if the emailAddresses are valid; otherwise, <c>false</c>.
        /// </returns>
        public static List<Tuple<bool, string>> AreValidEmailAddresses(string emailAddresses)
        {
            // Returns one tuple per address, pairing its validity with its text;
            // SendMessageWithForm requires all of them to be valid.
            return EmailUtility.ValidateEmailAdresses(emailAddresses);
        }

        #region internal event handler

        /// <summary>
        /// Handles the PdfGenerated event of the FormsFactory control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void formsFactory_PdfGenerated(object sender, PdfGeneratedEventArgs e)
        {
            // The only writer of the flag besides GeneratePdfForm, which resets it before each
            // run.
            _pdfGeneratedSucceed = e.Succeed;
        }

        #endregion

        /// <summary>
        /// Generates the pdf form.
        /// </summary>
        /// <param name="fullPdfFileName">Name of the full PDF file.</param>
        /// <param name="formTemplateDefinition">The form template definition.</param>
        /// <param name="formPrintingParams">The form printing parameters.</param>
        /// <param name="extraAttachments">The extra attachments.</param>
        /// <returns>true if successfully</returns>
        private bool GeneratePdfForm(string fullPdfFileName, FormTemplateDefinition formTemplateDefinition, FormPrintingParams formPrintingParams, ref IEnumerable<IAttachmentContent> extraAttachments)
        {
            // The forms factory takes a list, so the single record is wrapped.
            var formPrintingParamList = new List<FormPrintingParams> { formPrintingParams };

            // Reset so that a run which never raises the event counts as a failure rather than
            // reusing the previous result.
            _pdfGeneratedSucceed = false;

            // Call FormsFactory to genereate the pdf
            FormsFactory.StartGeneratePdfForm(formTemplateDefinition, formPrintingParamList, fullPdfFileName);

            // Read right after StartGeneratePdfForm returns, so this reflects the current run only
            // if the event was raised before the call came back.
            if (_pdfGeneratedSucceed)
            {
                // The generated PDF goes first in the new list, and the caller's attachments
                // follow it.
                var attachments = new List<IAttachmentContent>
                {
                    new AttachmentContent
                    {
                        ContentLocation = fullPdfFileName,
                        Id = formPrintingParams.RecordId,
                        Type = AttachmentContentType.PdfFile,
                        Uid = formPrintingParams.Uid
                    }
                };

                if (extraAttachments != null && extraAttachments.Any())
                    attachments.AddRange(extraAttachments);

                // The caller's reference is replaced only on success; on failure its attachments
                // are left unchanged.
                extraAttachments = attachments;
            }

            return _pdfGeneratedSucceed;
        }

        /// <summary>
        /// check the attachment directory,get the available name
        /// </summary>
        private string GetAvailableFileName(string fullFileName)
        {
            // The stem and extension come from the name passed in, so suffixes do not stack:
            // report.pdf leads to report_1.pdf, then report_2.pdf, never report_1_1.pdf.
            var extension = Path.GetExtension(fullFileName);
            var fileName = Path.GetFileNameWithoutExtension(fullFileName);
            var i = 1;
            // Each pass checks the candidate in the temp folder and tries the next number until a
            // name is free; the loop stops at the first free one.
            while (File.Exists(Path.Combine(Path.GetTempPath(), fullFileName)))
                fullFileName = $"{fileName}_{i++}{extension}";

            return Path.Combine(Path.GetTempPath(), fullFileName);
        }

        /// <summary>
        /// Builds names such as INV00042.pdf when the type's name is Invoice and the number is
        /// 00042; a type name shorter than three characters makes Substring throw.
        /// </summary>
        public static string GeneratePdfFilename(PrintSource type, string invoiceNumber)
        {
            return $"{type.ToString().Substring(0, 3).ToUpper()}{invoiceNumber}.pdf";
        }

        /// <summary>
        /// Checks if the body contains the '&lt;' or '&gt;' characters
        /// </summary>
        /// <param name="input">email body payload</param>
        /// <returns>boolean to inidicate if the string contains embedded HTML</returns>
        public static bool ContainsAngleBrackets(string input)
        {
            // Null or empty input gives false; "a<b" or "x>" gives true. Used only to flag bodies
            // that may contain embedded HTML.
            return !string.IsNullOrEmpty(input) && (input.IndexOf('<') != -1 || input.IndexOf('>') != -1);
        }

        /// <summary>
        /// enables any pending email tracking, then sends an email,
        /// then finally updates telemetry to track sent status
        /// </summary>
        /// <param name="sendEmail">
        /// encapsulates the logic for sending a locally
        /// generated email
        /// </param>
        /// <param name="resourceType">the transaction type</param>
        /// <param name="companyDataFileId">the local company data file ID</param>
        /// <param name="invoiceId">the local invoice ID</param>
        /// <param name="body">the email body</param>
        /// <returns>the email status</returns>
        private bool TrackAndPerformSendEmailLocally(Func<bool> sendEmail,
            EmailResourceType resourceType, Guid? companyDataFileId, Guid? invoiceId, string body)
        {
            var sent = false;
            try
            {
                // The contact check runs inside the try, so its exceptions are also tracked as
                // Failed before being rethrown.
                if (!CheckContactEmailAddressIsValidForOIPUser(resourceType))
                {
                    // Declined checks return false without any telemetry.
                    return false;
                }

                // Update telemetry to store user attempt to send email.
                TrackEmailInvoiceViaOutlook(resourceType, companyDataFileId, invoiceId, ActionStatus.UsedNative);

                // Open email client
                sent = sendEmail();

                // Detect if the message body contains embedded HTML
                if (ContainsAngleBrackets(body))
                {
                    // The body is scanned after the send, so these metrics are recorded whatever
                    // the send's outcome.
                    TrackHtmlEmbeddedOutlookEmail(resourceType);
                }

                if (RegexHelper.ContainsUrl(body))
                {
                    TrackUrlOutlookEmail(resourceType);
                }

                // A second invoice event follows the UsedNative one and records whether the client
                // reported the message as sent.
                TrackEmailInvoiceViaOutlook(resourceType, companyDataFileId, invoiceId,
                    sent ? ActionStatus.Successful : ActionStatus.Failed);
            }
            catch
            {
                // Any exception from the check, the send or the body metrics is recorded as
                // Failed, then rethrown unchanged for the caller's catch blocks.
                TrackEmailInvoiceViaOutlook(resourceType, companyDataFileId, invoiceId, ActionStatus.Failed);
                throw;
            }

            return sent;
        }

        private void TrackHtmlEmbeddedOutlookEmail(EmailResourceType resourceType)
        {
            // Uses the shared lazy collection, which is created on first use here.
            _telemetryTracker.Send(_metrics.Value
                .IncludeEmailMethod(EmailMethods.Native)
                .IncludeResourceType(resourceType)
                .BuildHtmlTelemetry("EmailWithEmbeddedHtml"));
        }

        private void TrackUrlOutlookEmail(EmailResourceType resourceType)
        {
            _telemetryTracker.Send(_metrics.Value
                .IncludeEmailMethod(EmailMethods.Native)
                .IncludeResourceType(resourceType)
                .BuildHtmlTelemetry("EmailWithUrl"));
        }

        private void TrackNewOutlookEmailAttempt(EmailResourceType resourceType)
        {
            // Sent after the first client-failure alert, tagged by resource type only, with no
            // email method included.
            _telemetryTracker.Send(_metrics.Value
                .IncludeResourceType(resourceType)
                .BuildOutlookTelemetry("EmailAttemptInNewOutlook"));
        }

        /// <summary>
        /// Ensures that the company info has valid email address before
        /// sending the invoice to online payment enabled customer via outlook email.
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns>True if valid, else false.</returns>
        private bool CheckContactEmailAddressIsValidForOIPUser(EmailResourceType resourceType)
        {
            // Applies only to invoices from online files in the Australian region, and only while
            // the user has not already chosen to continue.
            if (resourceType == EmailResourceType.Invoice
                && !_ignoreInvalidContactEmail
                && _context.IsOnlineFile
                && _context.ComplianceRegion == ComplianceRegion.Australia)
            {
                var onlinePaymentsRegistrationStatus = _context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
                // Only SignedUp or Activated online payment registrations trigger the check; any
                // other status passes straight through.
                if (onlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.SignedUp ||
                    onlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Activated)
                {
                    // The company service is queried only when the feature flag is on, which
                    // defaults to false.
                    if (_context.FeatureIsEnabled(Huxley.UI.API.Enums.Features.OIPEnabledWorkflow, false)
                        && !IsValidEmailAddressOfCompanyInfo()
                        )
                    {
                        var result = MessageBoxAlert.Show(MessageBoxAlertType.Warning,
                            Languages.SendEmail_ContactEmailInComplete_Content,
                            Languages.SendEmail_Payment_Notification_Title,
                            MessageBoxAlertButtons.YesNoCancel,
                            AddEmailButtonText,
                            string.Empty,
                            SendAnywayButtonText,
                            null, null, null, true, true);

                        // Yes throws with the invalid-contact-email code, which
                        // HandleApplicationException neither shows nor rethrows, so the send
                        // methods return false.
                        if (result == DialogResult.Yes)
                        {
                            // Add email address
                            throw new HuxleyApplicationException(ExceptionCodes.HUXLEY_100078_InvalidContactEmail);
                        }
                        else if (result == DialogResult.Cancel)
                        {
                            // Cancel
                            throw new HuxleyUIException();
                        }
                        else
                        {
                            // Continue
                            _ignoreInvalidContactEmail = true;
                            // Any other result counts as continue, and the flag keeps later
                            // invoice sends on this instance from asking again.
                            return true;

                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the Contact email address is valid
        /// </summary>
        /// <returns>true if the contact email address is valid</returns>
        private bool IsValidEmailAddressOfCompanyInfo()
        {
            // Requires the context to also implement IServiceCreator; otherwise the cast throws
            // InvalidCastException.
            var service = ((IServiceCreator)_context).CreateService<ICompanyService>(false);
            var company = service.GetCompany();

            // A null company or an empty email address counts as invalid before the format check
            // runs.
            return !string.IsNullOrEmpty(company?.Email) &&
                   EmailUtility.IsValidEmailAddress(company?.Email);
        }

        private void HandleApplicationException(HuxleyApplicationException ex, EmailResourceType resourceType)
        {
            // The first failed client send shows the incompatibility alert and records telemetry;
            // later ones with that code are swallowed silently.
            if (ex.ExceptionCode == ExceptionCodes.HUXLEY_60004_EmailClientFailedToSend && !_hasShownNewOutlookAlert)
            {
                // Show the alert once and swallow the exception.
                MessageBoxAlert.Show(
                    MessageBoxAlertType.Warning,
                    Languages.SendEmail_NewOutlookIncompatible,
                    Languages.SendEmail_NewOutlookIncompatible_Title,
                    null);
                TrackNewOutlookEmailAttempt(resourceType);
                _hasShownNewOutlookAlert = true;
            }
            else if (ex.ExceptionCode == ExceptionCodes.HUXLEY_100115_ContactLiteInternetCafeMessage)
            {
                // This code is rethrown to the caller; codes other than these two return quietly,
                // and the send methods then report false.
                throw ex;
            }
        }
    }
    #endregion
}
