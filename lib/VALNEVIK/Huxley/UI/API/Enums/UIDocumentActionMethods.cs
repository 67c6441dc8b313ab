using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Enums
{
    public static class UIDocumentActionMethods
    {
        /// <summary>The screen's form of a stored document action; the first values of both match.</summary>
        public static UIDocumentAction ConvertDocumentActionToUIDocumentAction(this DocumentAction action)
        {
            return (UIDocumentAction)action;
        }
    }
}
