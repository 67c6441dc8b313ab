using System.IO;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Controller
{
  public static class CustomLettersFolderExtensionMethods
  {
    /// <summary>
    /// This function returns the path of the letters folder by setting precedence to the current user's documents folder. Finally defaulting it to the all users' documents folder.
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="fileSystem"></param>
    /// <returns></returns>
    public static string GetMailMergeTemplatePath(this IController controller, IFileSystem fileSystem = null)
    {
      // A real file system is used unless a test passes one in.
      var fileSystemInstance = fileSystem ?? new FileSystem();

      // The current user's letters folder wins if it exists; otherwise the all-users path is
      // returned without checking that it exists.
      var path = Path.Combine(controller.Context.GetVersionedCurrentUserDocumentsPath(false), MailMergeSetting.Default.LettersFolder);
      if (!fileSystemInstance.DirectoryExists(path))
        return Path.Combine(controller.Context.GetVersionedAllUsersDocumentsPath(false), MailMergeSetting.Default.LettersFolder);
      return path;
    }
  }
}
