/*
 * Imports company data from tab-delimited text files and writes a plain-text log of the outcome
 * beside the import. Each entry point clears the previous results on the settings record and
 * deletes any old log file first. The relevant service then streams results into ImportResults,
 * and a summary log is written at the end. I/O and application exceptions are written to the log
 * instead and rethrown. ImportFile validates the settings, then runs the gateway on a long-running
 * background task and returns a tracker instead of results. Service validation failures are
 * rewrapped as UI validation results that point at the settings record.
 */
using System.IO;
using System.Text;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.FileExchange;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ImportExport;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
	internal class ImportServiceHelper
	{
		private readonly IUIContext _context;

		public ImportServiceHelper(IUIContext context)
		{
			_context = context;
		}

		//Check that file has matching field name for all mapped attributes
		//Check that there is no duplicated mapping
		//Ensure that the mapped attribute type matches the complex data type
		public IEnumerable<IValidationResult> ValidateMappings(IImportExportSettings dataRecord)
		{
			try
			{
				// The service reports mapping problems only by throwing HuxleyImportException, so
				// a normal return means there is nothing to report and an empty list is returned.
				dataRecord.ImportService.VerifyPropertyMappings(dataRecord.GetBLImportMappings(), dataRecord.GetImportParameters());
				return new List<IValidationResult>();
			}
			catch (HuxleyImportException hive)
			{
				return hive.ValidationResults;
			}
		}

		/// <summary>
		/// Returns true only when no collected result has an Error-severity validation and no
		/// HuxleyImportException was caught during the import.
		/// </summary>
		public bool ImportRetailManager(IImportExportSettings dataRecord, ImportRetailManagerProgress updateProgress)
		{
			var passTextValidation = true;

			dataRecord.ImportResults.Clear(); //Clear import results if any (could be from a previous import execution)

			DeleteExistingLogFile(dataRecord);
			try
			{
				// The file is opened read/write because, after a successful non-suppressed import,
				// its header is rewritten in place.
				using (Stream importDataStream = (new FileStream(dataRecord.ImportFileName, FileMode.Open, FileAccess.ReadWrite)))
				{
					using (IImportExportContext contexth = dataRecord.ImportRetailManagerService.OpenData(importDataStream, "TAB"))
					{
						var header = dataRecord.ImportRetailManagerService.GetHeader(contexth);
						if (header != null)  // always check for header before reading data or crash will happen
						{
							if (updateProgress != null)
							{
								// The handler is called once with zero before it is subscribed, so
								// the progress display starts from 0 even before the service
								// reports.
								updateProgress(dataRecord.ImportRetailManagerService, new ImportRetailManagerProgressEventArgs() {TotalProcessed = 0});
								dataRecord.ImportRetailManagerService.ImportRetailManagerProgress += updateProgress;
							}

							try
							{
								// Results are added as they are enumerated, so if an exception
								// stops the enumeration, the results collected up to that point
								// stay on the record.
								foreach (IImportResult result in dataRecord.ImportRetailManagerService.ImportData(contexth, dataRecord.SuppressChanges))
								{
									dataRecord.ImportResults.Add(result);
								}

								if (dataRecord.ImportResults != null)
								{
									foreach (IImportResult importResult in dataRecord.ImportResults)
									{
										if (importResult.ValidationResults.Any(x => x.Severity == Severity.Error))
										{
											passTextValidation = false;
										}
									}
									// Only update the header inside the export file if the import passed text file validation
									// The header will be updated only when the header indicates the file is exported (not updated)
									if (!dataRecord.SuppressChanges)
									{
										if (passTextValidation)
										{
											// "[Imported]" and "[Exported]" are both 10
											// characters, so replacing the marker leaves the
											// header length unchanged.
											const string updated = "[Imported]";

											// The bytes after the header are saved before the
											// header is overwritten. For example, a 1000-byte
											// stream with a 40-character header gives remainSize
											// 960. Convert.ToInt32 throws OverflowException if the
											// remainder exceeds int.MaxValue.
											int remainSize = Convert.ToInt32(importDataStream.Length - header.Length);
											byte[] remainBytes = new byte[remainSize];
											importDataStream.Seek(header.Length, SeekOrigin.Begin);
											importDataStream.Read(remainBytes, 0, remainSize);

											byte[] updateStatus = Encoding.UTF8.GetBytes(header.Replace("[Exported]", updated));
											// The updated header is written back from offset 0,
											// followed by the saved remainder.
											importDataStream.Seek(0, SeekOrigin.Begin);
											importDataStream.Write(updateStatus, 0, updateStatus.Length);
											importDataStream.Write(remainBytes, 0, remainBytes.Length);
										}
									}
								}
							}
							catch (HuxleyImportException hive)
							{
								//Something wrong in the initial row read, such as incorrect number of columns
								dataRecord.ImportResults.Add(new ImportResult(hive.ValidationResults, null));
								// The row-read failure is stored as a result with no record lines,
								// so its messages reach the log, and the method reports failure.
								passTextValidation = false;
							}
							catch (HuxleyApplicationException ex)
							{
								// The exception text goes to the log and is rethrown.
								// SaveImportResultToLogFile is then never reached, so the log
								// holds only the exception.
								SaveImportExceptionToLogFile(dataRecord, ex);
								throw;
							}
							finally
							{
								if (updateProgress != null)
								{
									// Unsubscribing in finally stops the handler from staying
									// attached to the service after this import, whether it
									// succeeded or threw.
									dataRecord.ImportRetailManagerService.ImportRetailManagerProgress -= updateProgress;
								}
							}
							//Commit data import changes
							contexth.Close();
						}
						importDataStream.Close();
					}
				}
			}
			catch (IOException ioex)
			{
				SaveImportExceptionToLogFile(dataRecord, ioex);
				throw;
			}

			// Passing false tells message parsing this is not a receive-from-accountant import.
			SaveImportResultToLogFile(dataRecord, false);

			return passTextValidation;
		}

		/// <summary>
		/// Follows the same open/import/log sequence as ImportRetailManager, but reads no header,
		/// rewrites nothing and returns no status. Progress is subscribed on ImportService, not on
		/// ReceiveFromAccountantService.
		/// </summary>
		public void ReceiveFromAccountant(IImportExportSettings dataRecord, ImportProgress updateProgress)
		{
			dataRecord.ImportResults.Clear(); //Clear import results if any (could be from a previous import execution)

			DeleteExistingLogFile(dataRecord);
			try
			{
				using (Stream importDataStream = (new FileStream(dataRecord.ImportFileName, FileMode.Open, FileAccess.ReadWrite)))
				{
					using (IImportExportContext contexth = dataRecord.ReceiveFromAccountantService.OpenData(importDataStream, "TAB"))
					{
						if (updateProgress != null)
						{
							updateProgress(dataRecord.ImportService, new ImportProgressEventArgs {TotalProcessed = 0});
							dataRecord.ImportService.ImportProgress += updateProgress;
						}
						// The UI context cache is handed to the service before ImportData runs.
						dataRecord.ReceiveFromAccountantService.Cache = _context.Cache;
						try
						{
							// Changes are never suppressed here; the second argument is always
							// false.
							foreach (IImportResult result in dataRecord.ReceiveFromAccountantService.ImportData(contexth, false, "TAB"))
							{
								dataRecord.ImportResults.Add(result);
							}
						}
						catch (HuxleyImportException hive)
						{
							//Something wrong in the initial row read, such as incorrect number of columns
							dataRecord.ImportResults.Add(new ImportResult(hive.ValidationResults, null));
						}
						catch (HuxleyApplicationException ex)
						{
							SaveImportExceptionToLogFile(dataRecord, ex);
							throw;
						}
						finally
						{
							if (updateProgress != null)
							{
								dataRecord.ImportService.ImportProgress -= updateProgress;
							}
						}
						//Commit data import changes
						contexth.Close();
					}
					importDataStream.Close();
				}
			}
			catch (IOException ioex)
			{
				SaveImportExceptionToLogFile(dataRecord, ioex);
				throw;
			}

			// True selects the receive-from-accountant wording when messages are parsed for the
			// log.
			SaveImportResultToLogFile(dataRecord, true);
		}

		//Returns the import result tracker
		public IImportTracker ImportFile(IImportExportSettings dataRecord)
		{
			//Clear import results if any (could be from a previous import execution)
			dataRecord.ImportResults.Clear();

			// The old log is removed before validation, so a validation failure leaves no log
			// behind.
			DeleteExistingLogFile(dataRecord);

			//Check that all settings are provided. Returns: some validation error
			ValidateSettings((UIImportExportSettings)dataRecord);

			// ValidateSettings throws HuxleyUIValidationException on any problem, so none of these
			// objects is created unless validation passes.
			var iGateway = new ImporterGateway(dataRecord.ImportService.CompanyFile, _context);
			var importTracker = new ImportTracker();
			var cancellationTokenSource = new System.Threading.CancellationTokenSource();

			// LongRunning asks the scheduler for a dedicated thread. The token is given only to
			// StartNew, so cancelling it can stop the task from starting, but the gateway never
			// sees it.
			var importTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
					iGateway.ImportEntities(dataRecord, importTracker);
					return;

			}, cancellationTokenSource.Token, System.Threading.Tasks.TaskCreationOptions.LongRunning, System.Threading.Tasks.TaskScheduler.Default);
			// The tracker receives both the task and its cancellation source; the caller uses the
			// returned tracker to follow or cancel the import.
			importTracker.StartTracking(importTask, cancellationTokenSource);
			return importTracker;
		}

		/// <summary>
		/// Every check runs before anything is thrown, so one exception carries all problems found.
		/// </summary>
		private void ValidateSettings(UIImportExportSettings dataRecord)
		{
			var validationResults = new List<IUIValidationResult>();

			// An unknown value in either the type or the subtype is reported as a single
			// ImportTypeRequired error.
			if (dataRecord.ImportType == ImportExportTypes.UNKNOWN || dataRecord.ImportSubType == ImportExportSubTypes.UNKNOWN)
			{
				validationResults.Add(WrapValidationResult(dataRecord, Severity.Error, ValidationCodes.ImportTypeRequired, "ImportType"));
			}

			//check file exits
			if (!File.Exists(dataRecord.ImportFileName))
			{
				// The missing path is passed as a rule parameter so the message can name it.
				validationResults.Add(WrapValidationResult(dataRecord, Severity.Error, ValidationCodes.ImportFileNameDoesNotExistInSpecifiedLocation, "ImportFileName", dataRecord.ImportFileName));
			}

			//check field mappings
			validationResults.AddRange(ValidateMappings(dataRecord.BusinessObject).Select(x => WrapValidationResult(dataRecord, x)));


			// Any collected result throws, including one with a severity other than Error.
			if (validationResults.Count > 0)
			{
				throw new HuxleyUIValidationException(validationResults);
			}
		}

		/// <summary>
		/// Builds a UI validation result from scratch, with the settings record as its business
		/// object and the given property name.
		/// </summary>
		private IUIValidationResult WrapValidationResult(UIImportExportSettings dataRecord, Severity severity, ValidationCodes code, string propertyName, params object[] ruleParams)
		{
			var icvr = new ImportValidationResult {Code = code, BusinessObject = dataRecord, PropertyName = propertyName, Severity = severity, Parameters = ruleParams};
			return new UIValidationResult(dataRecord, propertyName, icvr);
		}

		/// <summary>
		/// Copies a service-level validation result into a UI one. The direct cast of Parameters
		/// throws InvalidCastException if the value is not an object array.
		/// </summary>
		private IUIValidationResult WrapValidationResult(UIImportExportSettings dataRecord, IValidationResult result)
		{
			var icvr = new ImportValidationResult
			{
				Code = result.Code,
				BusinessObject = dataRecord,
				PropertyName = result.PropertyName,
				Severity = result.Severity,
				Parameters = ((object[])result.Parameters)
			};

			return new UIValidationResult(dataRecord, result.PropertyName, icvr);
		}

		/// <summary>
		/// Any failure to delete is swallowed, so a locked log file does not stop the import. A
		/// later write to the log would then overwrite that file.
		/// </summary>
		private void DeleteExistingLogFile(IImportExportSettings dataRecord)
		{
			//Clean the existing log file, if it exists
			if (File.Exists(dataRecord.ImportLogFileName))
			{
				try
				{
					File.Delete(dataRecord.ImportLogFileName);
				}
// ReSharper disable once EmptyGeneralCatchClause
				catch { }
			}
		}

		/// <summary>
		/// Writes three count lines. Then, if any Error or Warning result has record lines, it
		/// writes a deduplicated message summary followed by those lines.
		/// </summary>
		private void SaveImportResultToLogFile(IImportExportSettings dataRecord, bool isReceiveFromAccountant)
		{
			//Don't attempt to log if the folder doesn't exist
			if (!Directory.Exists(Path.GetDirectoryName(dataRecord.ImportLogFileName))) { return; }

			using (var importLog = new StreamWriter(dataRecord.ImportLogFileName))
			{
				importLog.WriteLine(string.Format("{0} records imported without errors.", dataRecord.ImportRecordsWithoutError));
				importLog.WriteLine(string.Format("{0} records imported with warnings.", dataRecord.ImportRecordsWithWarning));
				importLog.WriteLine(string.Format("{0} records skipped.", dataRecord.ImportRecordsSkipped));

				var messagesParsed = new List<KeyValuePair<int, string>>();
				var outputLines = new List<string>();
				// The delimiter follows the file format setting: a tab for the Tab format, a comma
				// otherwise.
				var delimiter = dataRecord.ImportFileFormat == WindowsFormat.Tab ? "\t" : ",";

				foreach (var importResult in dataRecord.ImportResults.Where(x => x.Type == ImportResultType.Error || x.Type == ImportResultType.Warning))
				{
					var parsedResult = importResult.ParseValidationResultForLogging(_context.ProductProfile, isReceiveFromAccountant);
					// A message is listed once even if many records produce the same key and text.
					if (!messagesParsed.Any(x => x.Key == parsedResult.Key && x.Value == parsedResult.Value))
					{
						messagesParsed.Add(parsedResult);
					}
					if (importResult.RecordLines != null)
					{
						// The counter marks the first line of each record. For key 12 and a tab
						// delimiter, the lines become "12\tline1", then "\tline2", so continuation
						// lines line up under the record column.
						int counter = 0;
						foreach (string recordLine in importResult.RecordLines)
						{
							counter++;

							if (counter == 1)
							{
								outputLines.Add(string.Format("{0}{1}{2}", parsedResult.Key, delimiter, recordLine));
							}
							else
							{
								outputLines.Add(string.Format("{0}{1}", delimiter, recordLine));
							}
						}
					}
				}

				// If no result carries record lines, the summary section is skipped, even when
				// messages were parsed.
				if (outputLines.Count > 0)
				{
					importLog.WriteLine();
					//Messages Text section
					importLog.WriteLine("Summary of errors");
					// Negative keys come first, then non-negative ones, each group ordered by
					// absolute value. Keys 5, -3, -1, 2 are written as -1, -3, 2, 5.
					foreach (var message in messagesParsed.OrderBy(x => x.Key < 0 ? 0 : 1).ThenBy(x => Math.Abs(x.Key)))
					{
						importLog.WriteLine(message.Value);
					}
					importLog.WriteLine();
					//Error/Valid Records text section
					foreach (var outputLine in outputLines)
					{
						importLog.WriteLine(outputLine);
					}
				}

				importLog.Flush();
				importLog.Close();
			}
		}

		/// <summary>
		/// Overwrites the log with the exception text. Any failure while writing is swallowed so
		/// the original exception can still be rethrown by the caller.
		/// </summary>
		private void SaveImportExceptionToLogFile(IImportExportSettings dataRecord, Exception ex)
		{
			//Don't attempt to log if the folder doesn't exist
			if (!Directory.Exists(Path.GetDirectoryName(dataRecord.ImportLogFileName))) { return; }

			try
			{
				using (var importLog = new StreamWriter(dataRecord.ImportLogFileName))
				{
					importLog.WriteLine(ex);
					importLog.Flush();
					importLog.Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Type is set once in the constructor: Error if any validation is an error, otherwise
		/// Warning if any is a warning, otherwise Success.
		/// </summary>
		private class ImportResult : IImportResult
		{
			public IEnumerable<IValidationResult> ValidationResults
			{
				get;
				private set;
			}
			public ImportResultType Type
			{
				get;
				set;
			}
			public IEnumerable<string> RecordLines
			{
				get;
				private set;
			}

			public ImportResult(IEnumerable<IValidationResult> validationResults, IEnumerable<string> records)
			{
				ValidationResults = validationResults;

				if (validationResults.Count(x => x.Severity == Severity.Error) > 0)
				{
					Type = ImportResultType.Error;
				}
				else if (validationResults.Count(x => x.Severity == Severity.Warn) > 0)
				{
					Type = ImportResultType.Warning;
				}
				else
				{
					Type = ImportResultType.Success;
				}

				// Record lines are kept only for non-successful results, and they are the only
				// results whose lines reach the log.
				if (records != null && Type != ImportResultType.Success)
				{
					RecordLines = records;
				}
			}
		}
	}
}
