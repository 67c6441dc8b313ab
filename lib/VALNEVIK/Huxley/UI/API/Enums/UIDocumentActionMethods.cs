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

        /// <summary>The stored form of the screen's choice: printing and e-mailing keep their kind; the screen's other choices mean nothing is to be done.</summary>
        public static DocumentAction ConvertUIDocumentActionToDocumentAction(this UIDocumentAction action)
        {
            switch (action)
            {
                case UIDocumentAction.Print:
                case UIDocumentAction.ToPrint:
                    return DocumentAction.Print;
                case UIDocumentAction.Email:
                case UIDocumentAction.EmailPdf:
                    return DocumentAction.Email;
                case UIDocumentAction.Show:
                    return DocumentAction.Show;
                case UIDocumentAction.NotSet:
                    return DocumentAction.NotSet;
                default:
                    return DocumentAction.None;
            }
        }
    }
}
