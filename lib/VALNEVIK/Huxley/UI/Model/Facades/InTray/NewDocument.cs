using System.Drawing;
using System.IO;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    /// <summary>A file the user is adding to the in tray, with how far its upload has come.</summary>
    public class NewDocument
    {
        public NewDocument(NewDocumentState documentState, string fileName, byte[] sourceFile, IUIProductProfile productProfile)
        {
            DocumentState = documentState;
            FileName = fileName;
            SourceFile = sourceFile;
        }

        public NewDocumentState DocumentState { get; set; }

        public Image DocumentStateImage { get; set; }

        /// <summary>The file's full path as chosen.</summary>
        public string FileName { get; }

        /// <summary>The file's name without its folder.</summary>
        public string FileNameText => Path.GetFileName(FileName);

        public byte[] SourceFile { get; }
    }
}
