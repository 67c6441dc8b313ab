/*
 * Supports the import screens around payment statement files and the local log of processed files.
 * ProcessPaymentFile opens a statement file, hands its stream to the import service and wraps the
 * result for the UI. CheckImportAssistDirectoryStatus sets PaymentLogFileName under an
 * ImportAssist folder beside the running assembly, creating the folder when it is absent.
 * PaymentXmlLogReader reads that log, which SniffFormat classifies before GetPaymentProcessedList
 * parses it. OnAfterInitializedController reads startup flags from the entity parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Services.MPS.ImportAssist;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist;
using VALNEVIK.Huxley.Utilities.FileSystem;
using System.Collections;
using VALNEVIK.Huxley.API.Core;
using IA = VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;


namespace VALNEVIK.Huxley.UI.Controllers.MPS.ImportAssist
{
    public class ImportAssistSettingsController : BaseController
    {
        /// <summary>
        /// Holds the folder containing the executing assembly, resolved from its CodeBase URI; the
        /// log path is built beneath it.
        /// </summary>
        private readonly string _logFileName = Path.GetDirectoryName(DirectoryUtils.GetPathFromUri(Assembly.GetExecutingAssembly().CodeBase));
        /// <summary>
        /// Joined with DefaultLogxml to give the log file name ialog.xml.
        /// </summary>
        private const string DefaultFilepath = "ialog";
        private const string DefaultLogxml = ".xml";

        public string PaymentLogFileName { get; set; }
        public string FileName { get; set; }
        public bool OpenImportAssistApplication { get; set; }

        private IPresentationSalesService SalesPresentationService
        {
            get { return Context.CreateService<IPresentationSalesService>(); }
        }

        public IEnumerable<IImportAssistSaleSummary> GetInvoiceSummary(string eventId)
        {
            return SalesPresentationService.GetInvoiceSummary(eventId);
        }

        private IImportAssistService ImporttAssistService
        {
            get { return Context.CreateService<IImportAssistService>(); }
        }

        public UIPaymentStatement ProcessPaymentFile(String fileName)
        {
            StreamReader fs;

            try
            {
                // Any failure to open the file, such as a missing path or denied access, returns
                // null instead of throwing.
                fs = new StreamReader(fileName);
            }
            catch
            {
                return null;
            }

            IPaymentStatement paymentStatement = ImporttAssistService.ImportAssistStatement(fs.BaseStream);

            // The stream is closed only after the service has read from it.
            fs.Dispose();

            // A null from the service also yields null, so callers cannot tell an unreadable file
            // from an unparsed one.
            if (paymentStatement == null)
                return null;

            UIPaymentStatement uiStatement = new UIPaymentStatement(paymentStatement);
            SetupUIModel(uiStatement);

            return uiStatement;
        }

        public List<UIImportAssistLog> PaymentXmlLogReader(string logFileName)
        {
            List<UIImportAssistLog> paymentStatements = new List<UIImportAssistLog>();
            try
            {
                using (StreamReader filestream = new StreamReader(logFileName))
                {
                    // SniffFormat rewinds the stream, so the parser below starts from the first
                    // byte; a log classified as CSV yields an empty list.
                    var logFileFormat = SniffFormat(filestream.BaseStream);

                    if (logFileFormat == PaymentLogFileFormatType.Xml)
                        paymentStatements = GetPaymentProcessedList(filestream.BaseStream);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including XML parse errors, surfaces as one
                // HuxleyServiceException with the full inner exception text in its message.
                throw new HuxleyServiceException(ExceptionCodes.ImportAssistPaymentReaderException, "Unexpected payment reader error.  " + ex.ToString());
            }
            return paymentStatements;
        }

        /// <summary>Resolves a list of processed payment statement XML files</summary>
        /// <param name="data">Xml format stream</param>
        /// <returns>List of processed xml payment statement files</returns>
        private List<UIImportAssistLog> GetPaymentProcessedList(Stream data)
        {
            var readerSettings = new XmlReaderSettings
            {
                IgnoreWhitespace = true,
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreComments = true
            };
            var paymentStatements = new List<UIImportAssistLog>();

            //Second, use XmlReader.Create(...) - since setting ConformanceLevel.Fragment is NOT 
            //enough because it only kicks in when our reader instance comes from there
            XmlReader reader = XmlReader.Create(new StreamReader(data), readerSettings);

            // Load reads the whole log before any element is mapped, so malformed XML throws here,
            // outside the catch below, and reaches the handler in PaymentXmlLogReader.
            XDocument logFile = XDocument.Load(reader);

            try
            {
                // Each File element gives one entry; ProcessedDate must be month/day/four-digit
                // year, and a missing Filename element maps to null.
                paymentStatements.AddRange(logFile.Descendants("File").Select(iaLogElement => new UIImportAssistLog
                {
                    Filename = (String)iaLogElement.Element("Filename"),
                    ProcessedDate = DateTime.ParseExact(iaLogElement.Element("ProcessedDate").Value, new[] { "MM/dd/yyyy", "MM'/'dd'/'yyyy" }, CultureInfo.CurrentCulture, DateTimeStyles.None)
                }));
            }
            catch (Exception ex)
            {
                // A date that fails to parse, or a missing ProcessedDate, is only written to debug
                // output, so the method still returns the list rather than throwing.
                Debug.Write(ex.ToString());
            }
            finally
            {
                reader.Close();
            }
            return paymentStatements;
        }

        /// <summary>Sniffs a payment statement file format </summary>
        /// <param name="data">Xml format stream</param>
        /// <returns>The detected payment log file format</returns>
        private PaymentLogFileFormatType SniffFormat(Stream data)
        {
            // Only the first 1024 bytes are examined, and the stream must support seeking for the
            // rewind that follows.
            byte[] buffer = new byte[1024];

            int read = data.Read(buffer, 0, 1024);
            data.Seek(0, SeekOrigin.Begin);

            var enc = System.Text.Encoding.ASCII;
            Char[] chars = new char[enc.GetCharCount(buffer, 0, read)];
            // Decoded as ASCII, so bytes above 127 become replacement characters in the text that
            // is checked.
            enc.GetDecoder().GetChars(buffer, 0, read, chars, 0);

            var content = new String(chars);
            Regex r = new Regex(@"", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // A match classifies the log as XML, and anything else is treated as CSV.
            if (r.IsMatch(content))
            {
                return PaymentLogFileFormatType.Xml;
            }
            return PaymentLogFileFormatType.Csv;
        }

        public bool CheckImportAssistDirectoryStatus()
        {
            bool logFileStatus = false;
            // PaymentLogFileName is set before the checks, so it holds the expected path even when
            // the method returns false.
            PaymentLogFileName = Path.Combine(_logFileName, "ImportAssist", DefaultFilepath + DefaultLogxml);
            if (Directory.Exists(Path.Combine(_logFileName, "ImportAssist")))
            {
                if (File.Exists(PaymentLogFileName))
                    logFileStatus = true;
            }
            else
            {
                // A missing folder is created, and the result stays false because the log cannot
                // exist in a folder that was just made.
                Directory.CreateDirectory(Path.Combine(_logFileName, "ImportAssist"));
            }
            return logFileStatus;

        }

        /// <summary>This will generate UIImportAssistSaleSummary Object to be saved on to the xml log file</summary>
        public UIImportAssistSaleSummaryList GenerateUISaleSummaryObject(IEnumerable<IImportAssistSaleSummary> saleSummaries)
        {
            // Converts each summary into its UI model and passes the list through SetupUIModel, as
            // ProcessPaymentFile does for statements.
            UIImportAssistSaleSummaryList saleSummaryList = this.ConstructUIModelList<IImportAssistSaleSummary, UIImportAssistSaleSummaryList, UIImportAssistSaleSummary>(saleSummaries);
            SetupUIModel(saleSummaryList);

            return saleSummaryList;
        }

        /// <summary>Initialises the controller timing which occur before the UI is initialized</summary>
        protected override void OnAfterInitializedController()
        {
            if (EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
            {
                // Parameters are positional: a Boolean first sets OpenImportAssistApplication and
                // a String second sets FileName, while a value of another type leaves that
                // property unchanged.
                if (EntInfo.Parameters[0] != null && EntInfo.Parameters[0] is Boolean)
                {
                    OpenImportAssistApplication = (Boolean)EntInfo.Parameters[0];
                }
                if (EntInfo.Parameters.Count() > 1)
                {
                    if (EntInfo.Parameters[1] != null && EntInfo.Parameters[1] is String)
                    {
                        FileName = (String)EntInfo.Parameters[1];
                    }
                }
            }
            base.OnAfterInitializedController();
        }
    }
}
