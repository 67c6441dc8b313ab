/*
 * Builds a BASLink export for the selected form and hands it to the external BASLink executable.
 * ProcessBASLink asks the service to fill an in-memory stream and makes sure the per-user BASLink
 * folder exists. It copies setup and backup files forward from the newest versioned folder found,
 * unless the current folder already has a Setup folder, then writes the stream to BASLink.txt and
 * launches the executable. IO and access failures, plus security failures while writing, show a
 * Retry/Cancel warning, and Retry restarts the whole process. Options are loaded or defaulted
 * through the options service, and a helper opens a browser at a URL ending in a company file
 * GUID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.BASLink;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.Win32;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
	public class BASLinkController : BaseControllerHelper<IBASLinkService, IBASLinkOptions, UIBasLinkOptionsList, UIBASLinkOptions>
	{
		/// <summary>
		/// Migration copies *.bas files into Setup and *.bak files into Data.
		/// </summary>
		private const string SetupFolder = "Setup";
		private const string BackupsFolder = "Data";
		private const string ProductFolder = "AccountRight";
		private const string BASLinkFolder = "BASLink";
		/// <summary>
		/// Relative path with a backslash separator, combined under a versioned folder by
		/// GetVersionedBASLinkFolder.
		/// </summary>
		private const string AUBASLinkFolder = @"AU\" + BASLinkFolder;
		private const string BASLinkOutputFile = "BASLink.txt";
		private const string BASLinkExecutableFile = BASLinkFolder + ".exe";

		/// <summary>
		/// Describes where one earlier version kept its BASLink files: which documents root to use,
		/// the version subfolder, and the BASLink path below it.
		/// </summary>
		private struct BASLinkFolderInfo
		{
			public bool IsAllUser;
			public string VersionString;
			public string BASLinkFolderPath;
		}

		/// <summary>
		/// Ordered newest first, because MigrateMostRecentBASLinkFiles takes the first entry whose
		/// folder exists. The 2013 entries resolve under the all-users documents folder; the later
		/// ones resolve under the current user's.
		/// </summary>
		private static readonly List<BASLinkFolderInfo> BASLinkFileLocationInfo = new List<BASLinkFolderInfo>
			{
				new BASLinkFolderInfo { VersionString = "2014.3", BASLinkFolderPath = BASLinkFolder }, 
				new BASLinkFolderInfo { VersionString = "2014.2", BASLinkFolderPath = BASLinkFolder }, 
				new BASLinkFolderInfo { VersionString = "2014.1", BASLinkFolderPath = AUBASLinkFolder }, 
				new BASLinkFolderInfo { VersionString = "2013.5", BASLinkFolderPath = AUBASLinkFolder, IsAllUser = true }, 
				new BASLinkFolderInfo { VersionString = "2013.4", BASLinkFolderPath = AUBASLinkFolder, IsAllUser = true }, 
				new BASLinkFolderInfo { VersionString = "2013.3", BASLinkFolderPath = AUBASLinkFolder, IsAllUser = true }, 
				new BASLinkFolderInfo { VersionString = "2013.2", BASLinkFolderPath = AUBASLinkFolder, IsAllUser = true }, 
				new BASLinkFolderInfo { VersionString = "2013.1", BASLinkFolderPath = AUBASLinkFolder, IsAllUser = true }, 
			};

		/// <summary>
		/// Each read creates a new service instance through the context.
		/// </summary>
		private IBASLinkService GetBASLinkService
		{
			get { return Context.CreateService<IBASLinkService>(); }
		}

		/// <summary>
		/// Returns the stored options when there are any; otherwise it returns fresh options with
		/// BASLink defaults applied, and those are not saved here.
		/// </summary>
		public IBASLinkOptions GetOptions()
		{
			var optionsService = Context.CreateService<IBASLinkOptionsService>();
			var result = optionsService.GetBASLinkOptions();
			if (result != null)
			{
				return result;
			}

			result = optionsService.GetNewBASLinkOptions();
			BASLinkUtils.SetDefaultsOnBASLinkOptions(result);

			return result;
		}

		public int[] GetFormSelectionChoices(IBASLinkOptions options)
		{
			return Context.CreateService<IBASLinkService>().GetFormSelectionChoices(options);
		}

		private static string AllUsersAccountRightFolder
		{
			get { return Path.Combine(PathUtils.GetAllUsersDocumentsBaseFolder(false), ProductFolder); }
		}

		private static string CurrentUserAccountRightFolder
		{
			get { return Path.Combine(PathUtils.GetUserDocumentsBaseFolder(false), ProductFolder); }
		}

		/// <summary>
		/// Resolves to the current user's documents\AccountRight\BASLink, and creates it only when
		/// asked and missing.
		/// </summary>
		private static string GetBASLinkFolder(bool createIfNotExists = false)
		{
			var result = Path.Combine(CurrentUserAccountRightFolder, BASLinkFolder);
			if (createIfNotExists && (Directory.Exists(result) == false))
			{
				Directory.CreateDirectory(result);
			}
			return result;
		}

		public void ProcessBASLink(IBASLinkOptions options, int selectedFormId)
		{
			// The stream is filled before any folder or file work, so a rejected export touches
			// nothing on disk.
			var basLinkMemoryStream = new MemoryStream();
			if (!PopulateBASLinkStream(options, selectedFormId, basLinkMemoryStream))
			{
				return;
			}

			string basLinkFolder;
			try
			{
				basLinkFolder = GetBASLinkFolder(true);
			}
			catch (Exception ex)
			{
				// Other exception types propagate to the caller unchanged.
				if ((ex is IOException) || (ex is UnauthorizedAccessException))
				{
					// A Retry answer re-enters ProcessBASLink, which regenerates the stream from
					// scratch, so each retry repeats the service call.
					CannotCreateBASLinkFile(options, selectedFormId, ex.Message);
					return;
				}

				throw;
			}

			// Migration errors are swallowed, so a missing or partial older folder never stops the
			// export itself.
			try
			{
				MigrateMostRecentBASLinkFiles();
			}
			catch (Exception)
			{
				// Most likely, there were no most-recent folders to migrate old files from; no need for alarm 
			}

			var basFilePath = Path.Combine(basLinkFolder, BASLinkOutputFile);
			if (!WriteBASLinkFile(options, selectedFormId, basFilePath, basLinkMemoryStream))
			{
				return;
			}

			LaunchBASLinkExecutable(basFilePath, basLinkFolder);
		}

		private static void MigrateMostRecentBASLinkFiles()
		{
			// If new files already exist, do not migrate old ones
			if (Directory.Exists(Path.Combine(GetBASLinkFolder(), SetupFolder)))
			{
				return;
			}

			// Get most recently available location
			var mostRecentBasLinkFolders =
				BASLinkFileLocationInfo.FirstOrDefault(a => Directory.Exists(GetVersionedBASLinkFolder(a)));
			// FirstOrDefault on this struct list yields a default value with a null VersionString
			// when no versioned folder exists, which is how "nothing found" is detected.
			if (string.IsNullOrWhiteSpace(mostRecentBasLinkFolders.VersionString))
			{
				return;
			}

			// Backups are copied only when at least one setup file was copied.
			if (!MigrateBASLinkFiles(mostRecentBasLinkFolders, SetupFolder, "*.bas"))
			{
				return;
			}

			MigrateBASLinkFiles(mostRecentBasLinkFolders, BackupsFolder, "*.bak");
		}

		/// <summary>
		/// For the 2013.5 entry this gives &lt;all users
		/// documents&gt;\AccountRight\2013.5\AU\BASLink; for 2014.3 it gives &lt;user
		/// documents&gt;\AccountRight\2014.3\BASLink.
		/// </summary>
		private static string GetVersionedBASLinkFolder(BASLinkFolderInfo info)
		{
			return Path.Combine(Path.Combine(info.IsAllUser ? AllUsersAccountRightFolder : CurrentUserAccountRightFolder,
				info.VersionString), info.BASLinkFolderPath);
		}

		/// <summary>
		/// Returns true only when the source folder exists and at least one file matches the
		/// filter. The destination folder is created even if nothing matches, and existing files
		/// there are overwritten.
		/// </summary>
		private static bool MigrateBASLinkFiles(BASLinkFolderInfo info, string folderToMigrate, string fileFilter)
		{
			var basLinkFolderToMigrate = Path.Combine(GetVersionedBASLinkFolder(info), folderToMigrate);
			if (!Directory.Exists(basLinkFolderToMigrate))
			{
				return false;
			}

			var currentBasLinkSetupFolder = Path.Combine(GetBASLinkFolder(), folderToMigrate);
			Directory.CreateDirectory(currentBasLinkSetupFolder);

			var fileCopied = false;
			foreach (var setupFile in Directory.GetFiles(basLinkFolderToMigrate, fileFilter))
			{
				var destinationFilePath = Path.Combine(currentBasLinkSetupFolder, Path.GetFileName(setupFile));
				File.Copy(setupFile, destinationFilePath, true);
				fileCopied = true;
			}

			return fileCopied;
		}

		private bool PopulateBASLinkStream(IBASLinkOptions options, int selectedFormId, Stream basLinkMemoryStream)
		{
			try
			{
				GetBASLinkService.CreateBASLinkFile(options, selectedFormId, null, basLinkMemoryStream, null);
			}
			catch (Huxley.API.HuxleyValidationException validationException)
			{
				// Only the pre-conversion financial purge result is shown to the user as
				// information and ends the export quietly; any other validation failure is
				// rethrown.
				if (validationException.ValidationResults.Any(l => l.Code == VALNEVIK.Huxley.API.Core.Validation.ValidationCode.BASLinkPreConversionPurgeOfFinancial))
				{
					MessageBoxAlert.Show(MessageBoxAlertType.Information,
						VALNEVIK.Huxley.UI.Resources.Languages.BASLink_Pre_Conversion_Purge_Financial,
						MessageBoxAlertButtons.OK);
					basLinkMemoryStream.Close();
					return false;
				}

				throw;
			}

			return true;
		}

		private bool WriteBASLinkFile(IBASLinkOptions options, int selectedFormId, string basFilePath, MemoryStream basLinkMemoryStream)
		{
			try
			{
				// FileMode.Create truncates an existing BASLink.txt, so the file holds only this
				// export.
				using (var basFileStream = new FileStream(basFilePath, FileMode.Create, FileAccess.Write))
				{
					var basLinkByteArray = basLinkMemoryStream.ToArray();
					basFileStream.Write(basLinkByteArray, 0, basLinkByteArray.Length);
					basFileStream.Flush();
					basFileStream.Close();
				}
			}
			catch (Exception ex)
			{
				if ((ex is IOException) || (ex is SecurityException) || (ex is UnauthorizedAccessException))
				{
					CannotCreateBASLinkFile(options, selectedFormId, ex.Message);
					return false;
				}

				throw;
			}

			return true;
		}

		private static void LaunchBASLinkExecutable(string basFilePath, string basLinkFolder)
		{
			// Go straight to the working directory of BASLink as reqiured to find the shared libraries and object files it requires
			var basLinkExecutableFolder = Path.Combine(
				Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) ?? string.Empty, BASLinkFolder);

			// Passes two quoted arguments, the output file path and the BASLink data folder, so
			// paths containing spaces stay intact.
			var baslinkExecutable = string.Format("\"{0}\" \"{1}\"", basFilePath, basLinkFolder);

			// The executable is run by file name from a BASLink folder beside the running
			// application, set as the working directory.
			var startInfo = new ProcessStartInfo
			{
				FileName = BASLinkExecutableFile, 
				WorkingDirectory = basLinkExecutableFolder, 
				Arguments = baslinkExecutable
			};
			try
			{
				Win32Wrapper.LaunchExecutable(startInfo);
			}
			catch (Exception ex)
			{
				// Any launch failure is wrapped with the working folder path, so the folder used
				// is visible in the error.
				throw new Huxley.API.HuxleyApplicationException("There was an issue running the BASLink application. The process was started using the following executable path: " + basLinkExecutableFolder + ". Exception details are included. ", ex);
			}
		}

		/// <summary>
		/// Cancel simply ends the export; Retry starts ProcessBASLink again from the beginning.
		/// </summary>
		private void CannotCreateBASLinkFile(IBASLinkOptions options, int selectedFormId, string message)
		{
			// Output file is open/not possible to write to
			if (MessageBoxAlert.Show(MessageBoxAlertType.Warning, message,
				MessageBoxAlertButtons.RetryCancel) == DialogResult.Retry)
			{
				ProcessBASLink(options, selectedFormId);
			}
		}

		public int CurrentFinancialYear
		{
			get { return Context.AccountingProperties.CurrentFiscalYear; }
		}

		public int FirstMonthOfYear
		{
			get { return Context.AccountingProperties.StartOfFinancialYear.Month; }
		}

		public static void LaunchWebBrowser(string baseUrl, Guid? companyFileGuid, IBrowserUtility browserUtility = null)
		{
			// Nothing is opened when there is no company file GUID or it is empty.
			if (!companyFileGuid.HasValue || companyFileGuid.Value == Guid.Empty)
			{
				return;
			}


			var browser = browserUtility ?? new BrowserUtility();
			// A slash is added only when baseUrl lacks a trailing one, so "a/b" and "a/b/" both
			// become "a/b/" followed by the GUID in hyphenated form.
			browser.LaunchWebBrowser($"{baseUrl}{(baseUrl.EndsWith("/") ? "" : "/")}{companyFileGuid}");
		}
	}
}
