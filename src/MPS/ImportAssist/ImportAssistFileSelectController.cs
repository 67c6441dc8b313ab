/*
 * Drives an import assist screen: it loads a payment statement file, records each processed
 * statement in an XML log beside the executing assembly, and writes a PDF report of the results.
 * ProcessPaymentFile parses a chosen file into a UIPaymentStatement. CreatePaymentLogXml,
 * CreatePaymentReport, AssignCustomerToList and ClearCount all read the statement held in
 * InvoicePaymentStatement, so that property must be set before any of them runs. The log is kept
 * at ImportAssist/ialog.xml and reports go to ImportAssist/Reports, and both folders are created
 * on demand. Default account IDs come from the context's default account settings, and two of them
 * are cached in fields once a non-null value is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.MPS.ImportAssist;
using VALNEVIK.Huxley.BusinessLayer.Core;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.MPS.ImportAssist.Controllers;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.RF.Framework.Forms;
namespace VALNEVIK.Huxley.UI.Controllers.MPS.ImportAssist
{
    /// <summary>
    /// Controller for picking and processing an import assist payment file; the shared state is
    /// InvoicePaymentStatement plus the path properties that report and log methods fill in.
    /// </summary>
    public class ImportAssistFileSelectController : BaseController
    {
        /// <summary>
        /// Name of the processed-file log inside the ImportAssist folder; CreatePaymentLogXml and
        /// CheckImportAssistDirectoryStatus both combine it with _logFileName.
        /// </summary>
        private const string DefaultFilepath = "ialog.xml";
        /// <summary>
        /// Cache for GetTradeDebitorsAccountId; it stays null until a lookup yields a non-null
        /// AccountId, so a null result is looked up again on the next call.
        /// </summary>
        private int? _tradeDebitorsId;
        /// <summary>
        /// Cache for GetDepositsCollectedAccountId, filled and reused the same way as
        /// _tradeDebitorsId.
        /// </summary>
        private int? _depositsCollectedAccountId;
        /// <summary>
        /// Base folder for the log and for the Reports directory check: the directory holding the
        /// executing assembly, with its CodeBase URI turned into a file path.
        /// </summary>
        private string _logFileName = Path.GetDirectoryName(DirectoryUtils.GetPathFromUri(
                Assembly.GetExecutingAssembly().CodeBase));
        /// <summary>
        /// Base folder for generated PDF reports; it starts with the same assembly directory as
        /// _logFileName, and the report path and the folder check only agree while both keep that
        /// value.
        /// </summary>
        private string _paymentReportFileName = Path.GetDirectoryName(DirectoryUtils.GetPathFromUri(
                Assembly.GetExecutingAssembly().CodeBase));
        

        /// <summary>
        /// The get invoice summary.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <returns>Returns a list of invoice summary.</returns>
        public IEnumerable<IImportAssistSaleSummary> GetInvoiceSummary(string eventId)
        {
            // Each access to SalesPresentationService asks the context for the service; nothing is
            // cached in this controller.
            return this.SalesPresentationService.GetInvoiceSummary(eventId);
        }

        /// <summary>
        /// Indented display text for the default undeposited bank account, filled by
        /// GetAccountIdentifier and left unchanged when no account is found.
        /// </summary>
        public string AccountIdentifier { get; set; }

        /// <summary>
        /// Statement file path passed in as the second controller parameter; see
        /// OnAfterInitializedController.
        /// </summary>
        public string SelectedPaymentFilePath { get; set; }

        /// <summary>
        /// The create payment log xml.
        /// </summary>
        public void CreatePaymentLogXml()
        {
            // The path is rebuilt on every call so PaymentLogFileName always points at
            // ImportAssist/ialog.xml under the assembly directory.
            this.PaymentLogFileName = Path.Combine(_logFileName, "ImportAssist", DefaultFilepath);

            // The check also creates the ImportAssist folder when it is missing, so the writer
            // below has a directory to create the file in.
            if (this.CheckImportAssistDirectoryStatus())
            {
                // An existing log gets one more File entry; the rest of the file is kept.
                this.AppendPaymentXMlFromFile(this.PaymentLogFileName);
            }
            else
            {
                // No log yet: write a new document whose root ProcessedFileList holds a single
                // File entry for the current statement.
                using (XmlTextWriter writer = new XmlTextWriter(this.PaymentLogFileName, null))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("ProcessedFileList");
                    writer.WriteStartElement("File");
                    writer.WriteStartElement("Filename");
                    writer.WriteString(Path.GetFileName(this.InvoicePaymentStatement.FileName));
                    writer.WriteEndElement();
                    writer.WriteStartElement("ProcessedDate");
                    // MM/dd/yyyy must match the formats PaymentXmlLogReader parses, or reading the
                    // log back fails.
                    writer.WriteString(DateUtility.NowForClient().ToString("MM/dd/yyyy"));
                    writer.WriteEndElement();
                    writer.WriteStartElement("NumofPaymentsReceived");
                    // Counts lines that were processed, with or without warning; NotProcessed
                    // lines are left out. For example, 3 Processed, 1 ProcessedWithWarning and 2
                    // NotProcessed write "4".
                    writer.WriteString(
                        this.InvoicePaymentStatement.PayStatementLineSummary.Where(
                            x =>
                            x.PaymentProcessStatus == PaymentProcessStatusType.Processed
                            || x.PaymentProcessStatus == PaymentProcessStatusType.ProcessedWithWarning).Count().ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("ReceivedtoDateFile");
                    writer.WriteString(Path.GetFileName(this.Context.Company.CompanyName));
                    writer.WriteEndElement();
                    // Closes the File element; WriteEndDocument then closes the open
                    // ProcessedFileList root.
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
        }
        
        /// <summary>
        /// The check import assist directory status.
        /// </summary>
        /// <returns>Returns a boolean value.</returns>
        public bool CheckImportAssistDirectoryStatus()
        {
            // Returns true only when both the ImportAssist folder and ialog.xml already exist. A
            // missing folder is created and false is returned, so callers start a new log.
            bool blnValue = false;
            // Sets PaymentLogFileName as a side effect, so callers that only check status still
            // get the log path.
            this.PaymentLogFileName = Path.Combine(_logFileName, "ImportAssist", DefaultFilepath);
            if (Directory.Exists(Path.Combine(_logFileName, "ImportAssist")))
            {
                if (File.Exists(this.PaymentLogFileName)) //// This is to check the ialog.xml is created previously or not.
                {
                    blnValue = true;
                }
            }
            else
            {
                // Creating the folder here means a later XmlTextWriter on the log path has
                // somewhere to write.
                Directory.CreateDirectory(Path.Combine(_logFileName, "ImportAssist"));
            }

            return blnValue;
        }

        /// <summary>
        /// The payment xml log reader.
        /// </summary>
        /// <param name="logFileName">Log File Name</param>
        /// <returns>Returns a list of Import Assist Logs.</returns>
        public List<UIImportAssistLog> PaymentXmlLogReader(string logFileName)
        {
            // Returns an empty list when the format check rejects the file, and null after showing
            // an error when reading or parsing throws.
            List<UIImportAssistLog> logList = new List<UIImportAssistLog>();
            try
            {
                using (StreamReader reader = new StreamReader(logFileName))
                {
                    // SniffFormat reads ahead and then seeks the stream back to the start, which
                    // lets the XML reader below begin at the first byte.
                    if (this.SniffFormat(reader.BaseStream)
                        == PaymentLogFileFormatType.XmlFileFormat)
                    {
                        // Fragment conformance and skipped whitespace and comments let the loader
                        // accept the log even when it is not a single well-formed document with a
                        // prolog.
                        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
                        {
                            IgnoreWhitespace = true,
                            ConformanceLevel = ConformanceLevel.Fragment,
                            IgnoreComments = true
                        };

                        // A second StreamReader wraps the same base stream, so the format check
                        // and the parse share one file handle.
                        var iudFragment =
                            XmlReader.Create(new StreamReader(reader.BaseStream), xmlReaderSettings);
                        try
                        {
                            // Descendants("File") picks up File elements at any depth, so both a
                            // log written by CreatePaymentLogXml and one extended by
                            // AppendPaymentXMlFromFile are read the same way.
                            XDocument xmlDocument = XDocument.Load(iudFragment);
                            logList.AddRange(from iaLogElement in xmlDocument.Descendants("File")
                                             select new UIImportAssistLog
                                             {
                                                 // The explicit string cast yields null for a missing
                                                 // Filename element instead of throwing. Under
                                                 // CurrentCulture the unquoted "/" in the first date
                                                 // format becomes the culture's date separator, so
                                                 // the quoted '/' variant is what matches the literal
                                                 // slashes written by the log code when the culture
                                                 // uses another separator. Convert.ToInt16 throws for
                                                 // counts above 32767 or for text that is not a
                                                 // number, and that lands in the catch below. A
                                                 // missing ProcessedDate or NumofPaymentsReceived
                                                 // element throws a NullReferenceException, which is
                                                 // caught the same way.
                                                 Filename = (String)iaLogElement.Element("Filename"),
                                                 ProcessedDate = DateTime.ParseExact(iaLogElement.Element("ProcessedDate").Value, new[] { "MM/dd/yyyy", "MM'/'dd'/'yyyy" }, CultureInfo.CurrentCulture, DateTimeStyles.None),
                                                 NumberofPaymentsReceived = (int)Convert.ToInt16(iaLogElement.Element("NumofPaymentsReceived").Value)
                                             });
                        }
                        finally
                        {
                            // Closing the XmlReader in finally releases it even when loading or
                            // projecting the entries throws.
                            iudFragment.Close();
                        }
                    }
                }
            }
            catch
            {
                // Every failure, including a missing file, bad XML, a bad date or a count
                // overflow, ends here with one generic message and a null result.
                MessageBoxAlert.ShowError(VALNEVIK.Huxley.UI.Resources.Languages.Enum_ValidationCodes_ImportAssist_InvalidPaymentLog_Error);
                return null;
            }
            
            return logList;
        }

        /// <summary>
        /// The process payment file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>Returns UI payment statement model.</returns>
        public UIPaymentStatement ProcessPaymentFile(string fileName)
        {
            // The import service reads the statement from the raw stream; any exception it raises
            // is shown as a bad format and null is returned.
            IPaymentStatement statement;
            using (StreamReader reader = new StreamReader(fileName))
            {
                try
                {
                    statement = this.ImporttAssistService.ImportAssistStatement(reader.BaseStream);
                }
                catch
                {
                    MessageBoxAlert.ShowError(VALNEVIK.Huxley.UI.Resources.Languages.ImportAssist_Error_Badfileformat);
                    return null;
                }
            }
            
            // The statement is wrapped in its UI model only after the reader is disposed, since
            // the model works on the parsed entity and not the file.
            var uiStatement = new UIPaymentStatement(statement);
            // SetupUIModel comes from the base controller and prepares the new model before it is
            // handed back.
            this.SetupUIModel(uiStatement);

            return uiStatement;
        }

        /// <summary>
        /// The get account identifier.
        /// </summary>
        public void GetAccountIdentifier()
        {
            // Throws if the context has no default account with the UndepositedBankAccount setting
            // type, because the lookup uses First.
            int? undepositedBankAccountId = this.GetDetafultUndepositedBankAccountId();

            if (undepositedBankAccountId.HasValue)
            {
                // The nullable ID has already been checked for HasValue, so the conversion gets a
                // real number.
                IAccount account = this.AccountService.GetItemById(Convert.ToInt32(undepositedBankAccountId));
                
                if (account != null)
                {
                    // A company header account shows six spaces in place of an identifier, so
                    // header rows line up under identifier rows at the same level.
                    if (account.AccountType == AccountType.CompanyHeader)
                    {
                        this.AccountIdentifier = this.SpacePadding(account.Level - 1) + "      ";
                    }
                    else
                    {
                        // Indentation follows account level; for example Level 3 gives
                        // SpacePadding(2), which is 10 spaces, before the identifier.
                        this.AccountIdentifier = this.SpacePadding(account.Level - 1) + account.Identifier;
                    }
                }
            }
        }

        /// <summary>
        /// The space padding.
        /// </summary>
        /// <param name="tabs">The tabs.</param>
        /// <returns>Returns a string.</returns>
        private string SpacePadding(int tabs)
        {
            // Five spaces per tab, with negative counts clamped to zero, so a Level 0 account
            // (tabs -1) gets no padding instead of throwing.
            return new String(' ', 5 * Math.Max(0, tabs)); 
        }

        /// <summary>
        /// The clear count.
        /// </summary>
        public void ClearCount()
        {
            // Throws if InvoicePaymentStatement is null, so this is meant to run only after a
            // statement has been loaded.
            this.InvoicePaymentStatement.Cleanup();
            this.ShowToomanyErrors = false;
            this.FilePath = string.Empty;
            // Clearing PdfFilePath and FilePath means a later report or open action cannot reuse
            // paths from the previous statement.
            this.PdfFilePath = string.Empty;
        }

        /// <summary>
        /// The generate UI sale summary object.
        /// </summary>
        /// <param name="saleSummaries">The sale summaries.</param>
        /// <returns>Returns UI import assist sale summary list.</returns>
        public UIImportAssistSaleSummaryList GenerateUISaleSummaryObject(IEnumerable<IImportAssistSaleSummary> saleSummaries)
        {
            // Wraps each sale summary entity in a UIImportAssistSaleSummary inside one list model,
            // then prepares the list through SetupUIModel.
            var uiPhotoSaleSummaryList = this.ConstructUIModelList<IImportAssistSaleSummary, UIImportAssistSaleSummaryList, UIImportAssistSaleSummary>(saleSummaries);
            this.SetupUIModel(uiPhotoSaleSummaryList);
            return uiPhotoSaleSummaryList;
        }

        /// <summary>
        /// The on after initialized controller.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            // Controller parameters are read as an object array: element 0 may carry the
            // open-application flag and element 1 the selected file path. A value of the wrong
            // type is ignored and the property keeps its default.
            if ((object[])base.EntInfo.Parameters != null)
            {
                if (((object[])base.EntInfo.Parameters).Count() > 0)
                {
                    if (((object[])base.EntInfo.Parameters)[0] != null)
                    {
                        if (((object[])base.EntInfo.Parameters)[0] is bool)
                        {
                            // Only a real bool is taken, so a null or a boolean given as text
                            // leaves OpenImportAssistApplication false.
                            this.OpenImportAssistApplication = (bool)((object[])base.EntInfo.Parameters)[0];
                        }
                    }

                    // The second element is read only when the array has at least two entries, so
                    // a one-entry array never reaches index 1.
                    if (((object[])base.EntInfo.Parameters).Count() > 1)
                    {
                        if (((object[])base.EntInfo.Parameters)[1] != null)
                        {
                            if (((object[])base.EntInfo.Parameters)[1] is string)
                            {
                                this.SelectedPaymentFilePath = (string)((object[])base.EntInfo.Parameters)[1];
                            }
                        }
                    }
                }
            }

            // The base initialisation runs after the parameters are copied, so anything it
            // triggers already sees OpenImportAssistApplication and SelectedPaymentFilePath.
            base.OnAfterInitializedController();
        }

        public int? GetDetafultUndepositedBankAccountId()
        {
            // First throws InvalidOperationException when no default account has the
            // UndepositedBankAccount setting type; when one exists its AccountId is returned as
            // is, which may be null.
            return this.Context.DefaultAccounts.First(x => (x.SettingType == DefaultAccountSettingType.UndepositedBankAccount)).AccountId;
        }

        /// <summary>
        /// Property for receive payments event service.
        /// </summary>
        public IReceivePaymentEventService ReceivePaymentEventService
        {
            get
            {
                // Each access asks the context for the service again; nothing is kept in this
                // controller.
                return this.Context.CreateService<IReceivePaymentEventService>();
            }
        }

        public IPaymentMethodService PaymentMethodService
        {
            // Resolved through the context on every access, like the other service properties.
            get { return this.Context.CreateService<IPaymentMethodService>(); }
        }

        /// <summary>
        /// The get trade debitors account id.
        /// </summary>
        /// <returns>Returns the trade debitors account id.</returns>
        public int GetTradeDebitorsAccountId()
        {
            // The lookup runs only while the cache is null; a default account whose AccountId is
            // null leaves the cache empty, so the lookup runs again next time.
            if (!this._tradeDebitorsId.HasValue)
            {
                // First throws if no TradeDebtors default account is configured.
                this._tradeDebitorsId = this.Context.DefaultAccounts
                    .First(a => a.SettingType == DefaultAccountSettingType.TradeDebtors)
                    .AccountId;
            }

            // Returns -1 when the configured AccountId is null.
            return this._tradeDebitorsId.GetValueOrDefault(-1);
        }

        /// <summary>
        /// Same caching pattern as GetTradeDebitorsAccountId, but for the DepositsCollected default
        /// account, and it also returns -1 for a null AccountId.
        /// </summary>
        public int GetDepositsCollectedAccountId()
        {
            if (!this._depositsCollectedAccountId.HasValue)
            {
                this._depositsCollectedAccountId = this.Context.DefaultAccounts
                    .First(a => a.SettingType == DefaultAccountSettingType.DepositsCollected)
                    .AccountId;
            }

            return this._depositsCollectedAccountId.GetValueOrDefault(-1);
        }

        /// <summary>
        /// The sniff format.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Returns a payment log file format type.</returns>
        private PaymentLogFileFormatType SniffFormat(Stream data)
        {
            // Reads at most the first 1024 bytes; bytesRead can be smaller for short files and is
            // 0 for an empty one.
            byte[] buffer = new byte[1024];
            // Only the bytes actually read are decoded below, so unfilled buffer entries never
            // reach the text.
            int bytesRead = data.Read(buffer, 0, 1024);

            // Seek back to the start
            data.Seek(0, SeekOrigin.Begin);

            // Convert the bytes to ASCII chars
            Encoding encoding = System.Text.Encoding.ASCII;

            // ASCII decoding gives one char per byte, so the array length matches bytesRead.
            char[] chars = new char[encoding.GetCharCount(buffer, 0, bytesRead)];
            encoding.GetDecoder().GetChars(buffer, 0, bytesRead, chars, 0);
            
            string text = new string(chars);

            // The regex test on the decoded text decides between UnknownFileFormat and
            // XmlFileFormat; PaymentXmlLogReader parses the file only in the XmlFileFormat case.
            Regex asciiRegex = new Regex(string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            
            if (!asciiRegex.IsMatch(text))
            {
                return PaymentLogFileFormatType.UnknownFileFormat;
            }

            return PaymentLogFileFormatType.XmlFileFormat;
        }
        
        /// <summary>
        /// The append payment XML from file.
        /// </summary>
        /// <param name="logFileName">Log File Name</param>
        private void AppendPaymentXMlFromFile(string logFileName)
        {
            // Loads the whole existing log, adds one File element, and saves it back over the same
            // path.
            XmlDocument doc = new XmlDocument();
            doc.Load(logFileName);
            XmlElement paymentLogChild = doc.CreateElement("File");

            XmlElement filename = doc.CreateElement("Filename");
            // The child elements use the same names and order as the ones CreatePaymentLogXml
            // writes for a new log, so PaymentXmlLogReader reads both alike.
            filename.InnerText = Path.GetFileName(this.InvoicePaymentStatement.FileName);
            paymentLogChild.AppendChild(filename);

            XmlElement processedDate = doc.CreateElement("ProcessedDate");
            // MM/dd/yyyy keeps appended entries parseable by PaymentXmlLogReader.
            processedDate.InnerText = DateUtility.NowForClient().ToString("MM/dd/yyyy");
            paymentLogChild.AppendChild(processedDate);

            XmlElement numOfPaymentsReceived = doc.CreateElement("NumofPaymentsReceived");
            // Counts Processed and ProcessedWithWarning lines only, matching the count written for
            // a new log.
            numOfPaymentsReceived.InnerText = this.InvoicePaymentStatement.PayStatementLineSummary.Where(
                x => x.PaymentProcessStatus == PaymentProcessStatusType.Processed
                || x.PaymentProcessStatus == PaymentProcessStatusType.ProcessedWithWarning).Count().ToString();
            paymentLogChild.AppendChild(numOfPaymentsReceived);

            XmlElement receivedToDateFile = doc.CreateElement("ReceivedtoDateFile");
            // When the statement has no file name the ReceivedtoDateFile element is still added,
            // just with no text.
            if (this.InvoicePaymentStatement.FileName != null)
            {
                receivedToDateFile.InnerText = this.Context.Company.CompanyName;
            }

            paymentLogChild.AppendChild(receivedToDateFile);

            // A document without a root element gets nothing appended, yet it is still saved
            // unchanged below.
            if (doc.DocumentElement != null)
            {
                doc.DocumentElement.AppendChild(paymentLogChild);
            }

            doc.Save(logFileName);
        }

        /// <summary>
        /// Gets SalesPresentationService.
        /// </summary>
        private IPresentationSalesService SalesPresentationService
        {
            get
            {
                // Resolved from the context on each access, with no field caching.
                return this.Context.CreateService<IPresentationSalesService>();
            }
        }

        /// <summary>
        /// Gets the import assist service.
        /// </summary>
        private IImportAssistService ImporttAssistService
        {
            get
            {
                // Used by ProcessPaymentFile to parse statement streams and resolved from the
                // context each time.
                return this.Context.CreateService<IImportAssistService>();
            }
        }

        /// <summary>
        /// Gets the account service.
        /// </summary>
        private IAccountService AccountService
        {
            get
            {
                // Used by GetAccountIdentifier to load the default undeposited bank account.
                return this.Context.CreateService<IAccountService>();
            }
        }

        /// <summary>
        /// The create payment pdf report.
        /// </summary>
        /// <param name="uiPaymentStatement">The payment statement.</param>
        /// <param name="paymentReportFilename">The location.</param>
        private void CreatePaymentPdfReport(UIPaymentStatement uiPaymentStatement, string paymentReportFilename)
        {
            // Fills one ImportAssistPaymentParams with header fields and per-status line groups,
            // then passes it to the PDF generator. Any exception is shown as a failed-report
            // message and is not rethrown.
            var ims = new List<ImportAssistPaymentParams>();
            var im = new ImportAssistPaymentParams();

            try
            {
                im.PaymentCompanyName = uiPaymentStatement.CompanyName;
                im.CompanyAddress = uiPaymentStatement.CompanyAddress;
                // The report prints dates as dd/MM/yyyy and a 12-hour time with an AM/PM marker,
                // unlike the MM/dd/yyyy used in the log.
                im.PaymentProcessedDate = DateUtility.NowForClient().ToString("dd/MM/yyyy");
                im.PaymentProcessedTime = DateUtility.NowForClient().ToString("hh:mm:ss:tt");
                im.AdviceDate = uiPaymentStatement.AdviceDate.ToString("dd/MM/yyyy");
                im.FileName = System.IO.Path.GetFileName(uiPaymentStatement.FileName); 
                im.PayeeNumber = uiPaymentStatement.PayeeNumber;
                im.LodgementReference = uiPaymentStatement.LodgementReference;

                // Processed lines are grouped by status through their BusinessObject entities; a
                // total is computed only when the group is not empty, otherwise the total keeps
                // its default.
                im.Lines = uiPaymentStatement.PayStatementLineSummary.Where(line => line.PaymentProcessStatus == PaymentProcessStatusType.Processed).Select(line => line.BusinessObject).ToList();
                im.PaymentProcessedCount = im.Lines.Count();
                if (im.PaymentProcessedCount > 0)
                {
                    // For example, processed amounts of 10.00 and 25.50 give a total of 35.50 and
                    // a count of 2.
                    im.PaymentProcessedTotalAmount = im.Lines.Sum(line => line.Amount);
                }

                // Lines processed with a warning get their own list, count and total so the report
                // can show them apart from clean ones.
                im.ProcessedWarningLines =
                    uiPaymentStatement.PayStatementLineSummary.Where(
                        line => line.PaymentProcessStatus == PaymentProcessStatusType.ProcessedWithWarning)
                                      .Select(line => line.BusinessObject)
                                      .ToList();
                im.PaymentProcessedWaringsCount = im.ProcessedWarningLines.Count();
                if (im.PaymentProcessedWaringsCount > 0)
                {
                    im.PaymentProcessedWaringsTotalAmount = im.ProcessedWarningLines.Sum(x => x.Amount);
                }

                // NotProcessed lines are collected the same way, giving a third group.
                im.NotProcessedLines =
                    uiPaymentStatement.PayStatementLineSummary.Where(
                        line => line.PaymentProcessStatus == PaymentProcessStatusType.NotProcessed)
                                      .Select(line => line.BusinessObject)
                                      .ToList();

                im.PaymentNotProcessedCount = im.NotProcessedLines.Count();

                if (im.PaymentNotProcessedCount > 0)

                {
                    im.PaymentNotProcessedTotalAmount = im.NotProcessedLines.Sum(x => x.Amount);
                }

                // The account number and BSB are joined with one space into a single display
                // field.
                im.BankAccount = uiPaymentStatement.BankAccount + " " + uiPaymentStatement.BSB;

                im.DepositDate = uiPaymentStatement.DepositDate;
                im.StatementReference = uiPaymentStatement.StatementReference;
                // The statement amount is cast to double for the report parameters.
                im.DepositAmount = (double)uiPaymentStatement.TransactionAmount;

                ims.Add(im);

                // PdfFilePath is set to the final report path before generation, so it reflects
                // any path FileInUse returned even if generation then fails.
                this.PdfFilePath = paymentReportFilename;

                (new MpsPdfGenerator()).GeneratePdf(im, paymentReportFilename);
            }
            catch
            {
                MessageBox.Show(VALNEVIK.Huxley.UI.Resources.Languages.Enum_ValidationCode_ImportAssist_Pdf_Failed);
            }
        }

        /// <summary>
        /// Assigning the customer names to the list.
        /// </summary>
        private void AssignCustomerToList()
        {
            // Copies each summary line's CustomerName onto the Lines entry at the same index. This
            // relies on both sequences being in the same order, with Lines holding at least as
            // many entries as PayStatementLineSummary.
            int i = 0;
            foreach (UIPaymentStatementLine uiCustomerName in this.InvoicePaymentStatement.PayStatementLineSummary)
            {
                this.InvoicePaymentStatement.Lines[i].CustomerName = uiCustomerName.CustomerName;
                i++;
            }
        }

        /// <summary>
        /// Returns the path to write the report to. Opening the file with OpenOrCreate tests
        /// whether it can be written: if it can, the same path comes back. If another process holds
        /// it, the user chooses between Retry, which tests again, and Cancel, which opens a save
        /// dialog for a different name; cancelling that dialog tests the original path again. Any
        /// other IOException is rethrown.
        /// </summary>
        private string FileInUse(string strPath)
        {
            string sPath = strPath;
            try
            {
                using (FileStream fs = new FileStream(sPath, FileMode.OpenOrCreate))
                {
                    return strPath;
                }
            }
            catch (IOException ioex)
            {
                string strErrMsg = ioex.Message.ToString();

                // The lock is detected by matching the exception message text, so it depends on
                // that exact wording.
                if (strErrMsg.Contains("The process cannot access the file"))
                {
                    if (strErrMsg.Contains("because it is being used by another process"))
                    {
                        if (DialogResult.Cancel ==
                            MessageBoxAlert.Show(MessageBoxAlertType.Error,
                                                 string.Format(VALNEVIK.Huxley.UI.Resources.Languages.Enum_ValidationCodes_ImportAssist_PaymentReport_Message, strPath),
                                                 MessageBoxAlertButtons.Retry))
                        {
                            // The dialog starts in the Reports folder and proposes the same file
                            // name, filtered to PDF files.
                            SaveFileDialog SF = new SaveFileDialog();
                            SF.InitialDirectory = System.IO.Path.Combine(_paymentReportFileName
                                                                         , "ImportAssist", "Reports");
                            SF.Filter = "CPS Activity Report(*.pdf)|*.pdf";
                            SF.FilterIndex = 1;
                            SF.RestoreDirectory = true;
                            SF.FileName = System.IO.Path.GetFileName(sPath);

                            if (SF.ShowDialog() == DialogResult.Cancel)
                            {
                                // Cancelling the dialog leads back to another lock test on the
                                // same path, so the loop continues until the file is free or a new
                                // name is picked.
                                return this.FileInUse(sPath);
                            }
                            else
                            {
                                return SF.FileName;
                            }
                        }
                        else
                        {
                            return this.FileInUse(strPath);
                        }
                    }
                    // Reached when the message has the first phrase but not the second; an empty
                    // string goes back to the caller.
                    return "";
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The create payment report.
        /// </summary>
        public void CreatePaymentReport()
        {
            // The report name comes from the advice date and payee number, so reprocessing the
            // same statement targets the same file.
            string pdfFileName = this.GetPaymentReportLocation();
            // The existence check runs only when the Reports folder already existed; a folder
            // created just now cannot hold an old report.
            if (this.CreateImportAssistPdfDirectory())
            {
                // This records the planned path first; CreatePaymentPdfReport later overwrites it
                // with the path actually used.
                this.PdfFilePath = pdfFileName;
                if (File.Exists(pdfFileName))
                {
                    string sReturnedFileName;
                    sReturnedFileName = this.FileInUse(pdfFileName);
                    // Getting the same path back means the old report is free, so it is deleted
                    // before the new one is written; any other result becomes the target instead.
                    if (sReturnedFileName.Equals(pdfFileName))
                    {
                        File.Delete(pdfFileName);
                    }
                    else
                    {
                        pdfFileName = sReturnedFileName;
                    }
                }
            }

            // Customer names have to be copied onto the statement lines before the report reads
            // them through each line's BusinessObject.
            this.AssignCustomerToList();
            this.CreatePaymentPdfReport(this.InvoicePaymentStatement, pdfFileName);
        }

        /// <summary>
        /// The get payment report location.
        /// </summary>
        /// <returns>Returns the pdf file report location.</returns>
        public string GetPaymentReportLocation()
        {
            // The advice date is formatted as yyyy-MM-dd and split on '-', so the parts are year,
            // month and day; for payee number 123 the name becomes Report_yyyy_MM_dd_123.pdf with
            // the date's digits in place.
            string[] adviceDate = this.InvoicePaymentStatement.AdviceDate.ToString("yyyy-MM-dd").Split('-');
            string paymentReportFilename = "Report_" + adviceDate[0] + "_" + adviceDate[1] + "_" + adviceDate[2] +
                                           "_" + this.InvoicePaymentStatement.PayeeNumber + ".pdf";
            // This builds on _paymentReportFileName, while CreateImportAssistPdfDirectory uses
            // _logFileName; the two folders are the same only while both fields hold the same base
            // path.
            return Path.Combine(_paymentReportFileName, "ImportAssist", "Reports", paymentReportFilename);
        }

        /// <summary>
        /// The create import assist pdf directory.
        /// </summary>
        /// <returns>Returns a boolean value.</returns>
        public bool CreateImportAssistPdfDirectory()
        {
            // Returns true only when ImportAssist/Reports already existed. A missing folder is
            // created and false is returned, which tells CreatePaymentReport that no old report
            // needs checking.
            bool blnValue = false;

            if (Directory.Exists(Path.Combine(_logFileName, "ImportAssist", "Reports")))
            {
                blnValue = true;
            }
            else
            {
                // CreateDirectory also creates the ImportAssist parent folder when it is missing.
                Directory.CreateDirectory(Path.Combine(_logFileName, "ImportAssist", "Reports"));
            }

            return blnValue; 
        }

        /// <summary>
        /// Gets or sets a value indicating whether has too many payment errors.
        /// </summary>
        public bool ShowToomanyErrors { get; set; }

        /// <summary>
        /// Gets or sets the payment log file name.
        /// </summary>
        public string PaymentLogFileName { get; set; }

        /// <summary>
        /// Gets or sets the file name and location.
        /// </summary>
        public string FileNameandLocation { get; set; }

        /// <summary>
        /// Gets or sets the invoice payment statement.
        /// </summary>
        public UIPaymentStatement InvoicePaymentStatement { get; set; }

        /// <summary>
        /// Gets or sets the pdf file path.
        /// </summary>
        public string PdfFilePath { get; set; }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether open import assist application.
        /// </summary>
        public bool OpenImportAssistApplication { get; set; }
    }
}
