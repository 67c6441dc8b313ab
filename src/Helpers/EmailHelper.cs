/*
 * Sends documents and messages by email through one of two routes. When smart invoicing is
 * allowed, the connection is a cloud one and the company uses online email, each message is
 * wrapped in an OnlineEmailDetail and queued through ValnevikOnlineEmailService. Otherwise it goes
 * to the first registered communication provider that reports a usable local email client. For
 * templated documents, SendEmail first confirms the form template exists; on the local route it
 * then renders the PDF into the temp folder and places it ahead of any other attachments. The
 * render result arrives through the forms factory's PdfGenerated event and is kept in a field
 * shared by that handler and GeneratePdfForm, and live-service failures are passed to an exception
 * handler and returned as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.SendEmail;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;

using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.IAPI;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.MsOffice.Integration.OutlookEmail;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Extensions;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class EmailHelper :ICommunicationProvider
    {
        #region Private Fields

        /// <summary>
        /// Providers in priority order: EmailProvider picks the first whose CheckEmailClient
        /// returns true, so insertion order decides which client is used.
        /// </summary>
        private readonly List<ICommunicationProvider> _emailProviderList = new List<ICommunicationProvider>();
        private IFormsFactory                                _formsFactory;
        private ICommunicationProvider                       _emailProvider;
        /// <summary>
        /// Outcome of the latest PDF render, written by formsFactory_PdfGenerated and reset to
        /// false by GeneratePdfForm before each render starts.
        /// </summary>
        private bool                                         _pdfGeneratedSucceed;
        private IPreSendEmailHelper _helper;
        private readonly IUIContext _context;
        private IEmailExceptionHandler                       _exceptionHandler;

        #endregion

        #region constructors

        /// <summary>
        /// Throws when the provider sequence is null or empty; without a pre-send helper a default
        /// PreSendEmailHelper is created.
        /// </summary>
        public EmailHelper(IEnumerable<ICommunicationProvider> emailProviderList, IUIContext context, IPreSendEmailHelper helper = null)
        {
            _context = context;
            _helper = helper ?? new PreSendEmailHelper();
            if (emailProviderList != null && emailProviderList.Any())
            {
                _emailProviderList.AddRange(emailProviderList);
            }
            else
            {
                throw new Exception("At least one email provider is needed");
            }
        }

        public EmailHelper(IUIContext context)
        {
            _context = context;
             _helper = new PreSendEmailHelper();
            // Outlook is listed before MAPI, so Outlook is chosen whenever both report an
            // available client.
            _emailProviderList.AddRange(new ICommunicationProvider[] { new OutlookEmailProvider(), new MapiEmailProvider() });
        }

        #endregion

        #region Public Properties

        public IEnumerable<ICommunicationProvider> EmailProviderList
        {
            get { return _emailProviderList; }
        }

        /// <summary>
        /// Every send method checks this to choose the online route over the local client, and
        /// SupportsBatchEmailing mirrors it.
        /// </summary>
        public bool IsSmartEmail
        {
            get { return _context.CanUseSmartInvoicing() && _context.Connection.IsCloudConnection && _context.CompanyPreferences.IsOnlineEmail; }
        }

        private IFormsFactory FormsFactory
        {
            get
            {
                if (_formsFactory == null)
                {
                    // Created on first use and subscribed at that moment, so the PdfGenerated
                    // handler is attached once per helper however many PDFs are rendered.
                    _formsFactory              =  RFFactory.GetFormsFactory();
                    _formsFactory.PdfGenerated += formsFactory_PdfGenerated;
                }

                return _formsFactory;
            }
        }

        public ICommunicationProvider EmailProvider
        {
            get
            {
                if (_emailProvider == null)
                {
                    // The probe runs once and the chosen provider is cached; assigning null
                    // through the setter makes the next read probe the list again.
                    _emailProvider = _emailProviderList.FirstOrDefault(eProvider => eProvider.CheckEmailClient());

                    if (_emailProvider == null)
                    {
                        throw new HuxleyServiceException(ExceptionCodes.NoEmailClientAvailable, "No Email Client Available");
                    }
                }
                return _emailProvider;
            }
            set { _emailProvider = value; }
        }

        #endregion

        #region Public Methods

        public bool CheckEmailClient()
        {
            // The helper itself always reports an available client; the real probe happens in
            // EmailProvider.
            return true;
        }

        /// <summary>
        /// Wraps one message as a single OnlineEmailDetail with no extra email properties; category
        /// and subcategory travel as strings, and SendOnlineEmail parses them back, falling back to
        /// Undefined and Other.
        /// </summary>
        private bool SendSmartEmail(string emailAddresses, string subject, string body, EmailResourceType resourceType, IEnumerable<IAttachmentContent> attachments, Guid? entityUid, string documentNumber = null, string formTemplateName = null, LayoutType layoutType = LayoutType.None, string filename = null, FormCategories category = FormCategories.Undefined, FormSubCategories subCategory = FormSubCategories.Other)
        {
            var emailDetails = new List<OnlineEmailDetail>
            {
                new OnlineEmailDetail(entityUid, attachments, documentNumber, layoutType, resourceType, filename, formTemplateName, body, subject, emailAddresses, category.ToString(), subCategory.ToString())
            };
            
            return SendOnlineEmail(emailDetails, null);
        }

        public bool SendMessage(string to, string subject, string body, EmailResourceType resourceType, string documentNumber, IEnumerable<IAttachmentContent> attachments)
        {
            // On the online route this overload passes no entity Uid, template name or layout.
            if (IsSmartEmail)
                return SendSmartEmail(to, subject, body, resourceType, attachments, null, documentNumber);
            return EmailProvider.SendMessage(to, subject, body, resourceType, documentNumber, attachments);
        }

        public bool SendMessage(string emailAddresses, string subject, string body, EmailResourceType resourceType, IEnumerable<IAttachmentContent> attachments, Guid? entityUid, string formTemplateName,
            LayoutType layoutType, string filename = null, string documentNumber = null)
        {
            if (IsSmartEmail)
                return SendSmartEmail(emailAddresses, subject, body, resourceType, attachments, entityUid,
                    documentNumber, formTemplateName, layoutType, filename);
            return EmailProvider.SendMessage(emailAddresses, subject, body, resourceType, attachments, entityUid, formTemplateName, layoutType, filename, documentNumber);
        }

        public bool SendOnlineEmail(IEnumerable<OnlineEmailDetail> emailDetails, IDictionary<string, object> emailProperties)
        {
            try
            {
                var onlineEmailDetail = emailDetails.FirstOrDefault();
                // Only the first detail is checked, and only when it names a template; a missing
                // template prompts the user and nothing is sent. An empty sequence skips this
                // check and reaches the service, which throws ArgumentException.
                if (onlineEmailDetail != null && (!String.IsNullOrEmpty(onlineEmailDetail.TemplateName) && !_helper.FoundFormDefinitionTemplate(onlineEmailDetail.TemplateCategory.ToEnumValue(FormCategories.Undefined), onlineEmailDetail.TemplateSubCategory.ToEnumValue(FormSubCategories.Other), onlineEmailDetail.TemplateName)))
                {
                    _helper.PromptUserWhenSendingNotFoundFormDefinitionTemplate(onlineEmailDetail.TemplateCategory);
                    return false;
                }
                // A new service per call reads the connection flags and company email profile
                // afresh.
                var emailService = new ValnevikOnlineEmailService(_context);
                return emailService.SendOnlineEmail(emailDetails, emailProperties);
            }
            catch (HuxleyLiveServicesException e)
            {
                // Live-service failures are reported through the handler and turned into false;
                // ArgumentException and NotSupportedException from the service are not caught
                // here.
                ExceptionHandler.Handle(e);
            }
            return false;
        }


        public IEmailExceptionHandler ExceptionHandler
        {
            get
            {
                // Falls back lazily to EmailExceptionHandler unless one was assigned.
                return _exceptionHandler ?? (_exceptionHandler = new EmailExceptionHandler());
            }
            set { _exceptionHandler = value; }
        }

        public bool SendEmail(string to, string subject, string body, string pdfFileName, EmailResourceType resourceType, FormTemplateDefinition formTemplateDefinition, FormPrintingParams formPrintingParams, IEnumerable<IAttachmentContent> attachements = null, Guid? entityUid = default(Guid?), LayoutType layoutType = LayoutType.None, string documentNumber = null)
        {
            // Each address yields a tuple whose first item is its validity; one invalid address
            // makes the whole send return false with no message, before any template check.
            var toAddresses = to.ValidateEmailAdresses();
            if (!toAddresses.All(a => a.Item1))
            {
                return false;
            }

            try
            {
                // TemplateInfo must be a FormTemplatePair, since the cast throws otherwise.
                if (!_helper.FoundFormDefinitionTemplate(((FormTemplatePair) formTemplateDefinition.TemplateInfo).Category, ((FormTemplatePair)formTemplateDefinition.TemplateInfo).SubCategory, formTemplateDefinition.FormTemplateName))
                {
                    _helper.PromptUserWhenSendingNotFoundFormDefinitionTemplate(((FormTemplatePair) formTemplateDefinition.TemplateInfo).Category.ToString());
                    return false;
                }

                // The online route skips local PDF generation and passes the PDF file name,
                // template name and category along with the caller's attachments.
                if (IsSmartEmail)
                    return SendSmartEmail(to, subject, body, resourceType, attachements, entityUid, documentNumber, formTemplateDefinition.FormTemplateName, layoutType, pdfFileName, ((FormTemplatePair) formTemplateDefinition.TemplateInfo).Category, ((FormTemplatePair) formTemplateDefinition.TemplateInfo).SubCategory);

                string fullPdfFileName;
                try
                {
                    // The PDF goes into the temp folder; an existing file of that name is deleted
                    // first or, if deletion fails, a numbered name is used.
                    fullPdfFileName = GetTempFilename(pdfFileName);
                    // On success attachements is replaced with the PDF first, then any extra
                    // attachments; on failure the user is told and no mail is sent.
                    if (!GeneratePdfForm(fullPdfFileName, formTemplateDefinition, formPrintingParams, ref attachements))
                    {
                        MessageBoxAlert.Show(MessageBoxAlertType.Information,
                            "The document PDF could not be created, so the email was not sent.",
                            "Email error");
                        return false;
                    }
                    return EmailProvider.SendMessage(to, subject, body, resourceType, documentNumber, attachements);
                }
                catch (FileNotFoundException)
                {
                    // After a successful render the PDF is the first attachment, so it is the one
                    // named in the message; with no attachments the exception is rethrown.
                    if (attachements != null && attachements.Any())
                    {
                        MessageBoxAlert.Show(MessageBoxAlertType.Information,
                            "Attachment: " + attachements.First() + " cannot be found.",
                            "Attachment error");
                        return false;
                    }
                    throw;
                }
            }
            catch (HuxleyLiveServicesException e)
            {
                ExceptionHandler.Handle(e);
                return false;
            }
        }

        private string GetTempFilename(string pdfFileName)
        {
            var filename = Path.Combine(Path.GetTempPath(), pdfFileName);

            try
            {
                if (File.Exists(filename))
                    File.Delete(filename);
            }
            catch (Exception)
            {
                // Deletion can fail, for example when another program holds the file open; the
                // path then becomes the first free numbered variant.
                filename = GetAvailableFileName(pdfFileName);
            }

            return filename;
        }

        public static bool IsValidEmailAddress(string sEmail)
        {
            return EmailUtility.IsValidEmailAddress(sEmail);
        }

        public static List<Tuple<bool, string>> AreValidEmailAddresses(string emailAddresses)
        {
            return emailAddresses.ValidateEmailAdresses();
        }

        public bool SendEmail(Func<EmailHelper, bool> doSend)
        {
            try
            {
                // The callback receives this helper, so it can call any send method. Only the
                // OutlookNotFound code of HuxleyApplicationException is handled, by showing a
                // dialog, after which the method returns true; every other exception propagates.
                return doSend(this);
            }
            catch (HuxleyApplicationException e)
            {
                if (e.ExceptionCode == ExceptionCodes.OutlookNotFound)
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.EmailOutlook_DialogOpen, Languages.EmailOutlook_DialogOpen_Title);
                }
                else
                {
                    throw;
                }

            }

            return true;
        }

        private void formsFactory_PdfGenerated(object sender, PdfGeneratedEventArgs e)
        {
            // Stores the outcome that GeneratePdfForm reads as soon as StartGeneratePdfForm
            // returns; an event raised after that read does not change its result.
            _pdfGeneratedSucceed = e.Succeed;
        }

        private bool GeneratePdfForm(string fullPdfFileName, FormTemplateDefinition formTemplateDefinition,
                                    FormPrintingParams formPrintingParams,
                                    ref IEnumerable<IAttachmentContent> extraAttachments)
        {
            // The form is rendered for a single record.
            var recordIds = new List<FormPrintingParams> { formPrintingParams };
            _pdfGeneratedSucceed = false;
            FormsFactory.StartGeneratePdfForm(formTemplateDefinition, recordIds, fullPdfFileName);

            List<IAttachmentContent> attachments;
            // Without a PdfGenerated event before StartGeneratePdfForm returned, the flag stays
            // false and the caller's attachments are left unchanged.
            if (_pdfGeneratedSucceed)
            {
                                attachments = new List<IAttachmentContent>
                                              {
                                                  new AttachmentContent
                                                      {
                                                          // The PDF entry takes its Id and Uid from the
                                                          // printing params, tying it to the record just
                                                          // rendered.
                                                          ContentLocation = fullPdfFileName,
                                                          Id = formPrintingParams.RecordId,
                                                          Type = Huxley.API.Entities.SendEmail.AttachmentContentType.PDF,
                                                          Uid = formPrintingParams.Uid
                                                      }
                                              };
                if (extraAttachments != null && extraAttachments.Any())
                {
                    attachments.AddRange(extraAttachments);
                }

                // The ref parameter now points at the new list: the PDF first, then the caller's
                // extras in their original order.
                extraAttachments = attachments;
            }
            return _pdfGeneratedSucceed;
        }

        /// <summary>
        /// Example: if INV100.pdf exists in the temp folder, the loop tries INV100_1.pdf, then
        /// INV100_2.pdf, and returns the first full temp path that does not exist; a name already
        /// free is only prefixed with the temp folder.
        /// </summary>
        private string GetAvailableFileName(string fullFileName)
        {
            var sExtension = Path.GetExtension(fullFileName);
            var sFileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullFileName);


            var i = 1;
            while (File.Exists(Path.Combine(Path.GetTempPath(), fullFileName)))
            {
                fullFileName = string.Format("{0}_{1}{2}", sFileNameWithoutExtension,
                    i++, sExtension);
            }

            fullFileName = Path.Combine(Path.GetTempPath(), fullFileName);

            return fullFileName;
        }

        public static string GeneratePdfFilename(PrintSource type, string invoiceNumber)
        {
            // Takes the first three characters of the enum name, upper-cased, then the number: a
            // name such as Sale with number 42 yields SAL42.pdf. Names shorter than three
            // characters make Substring throw.
            return string.Format("{0}{1}.pdf", type.ToString().Substring(0, 3).ToUpper(), invoiceNumber);
        }

        #endregion

        public bool SupportsBatchEmailing
        {
            // Batch sending is offered only on the online route.
            get { return IsSmartEmail; }
        }
    }
}
