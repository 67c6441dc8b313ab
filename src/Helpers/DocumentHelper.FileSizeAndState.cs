using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public partial class DocumentHelper
    {
        public static string ConvertFileSizeToKb(long fileSizeInBytes)
        {
            return ConvertFileSizeToKb(fileSizeInBytes.ToString());
        }

        /// <summary>Whether the document's state is one of the reasons it cannot be attached.</summary>
        public static bool IsInvalidDocumentState(NewDocumentState state)
        {
            return state == NewDocumentState.EmptyFile || state == NewDocumentState.FileExceedsMaxSize ||
                   state == NewDocumentState.InvalidFileType || state == NewDocumentState.UnrecognisedFormat;
        }
    }
}
