using System.Drawing;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public class UIDocument : UIObject<IDocument>
    {
        private Image _sourceImage;
        private Image _displayThumbnailImage;

        public UIDocument()
        {
        }

        public UIDocument(IDocument document) : base(document)
        {
        }

        public IDocument Source => BusinessObject;

        public string DocumentId => BusinessObject.DocumentId;

        /// <summary>The document's id as an attachment of a transaction.</summary>
        public string AttachmentId => BusinessObject.DocumentId;

        public IInTrayDocumentData OcrData => BusinessObject.OcrData;

        /// <summary>The picture shown for the document, such as its thumbnail.</summary>
        public Image SourceImage
        {
            get { return _sourceImage; }
            set
            {
                _sourceImage = value;
                OnPropertyChanged(nameof(SourceImage));
            }
        }

        public string Name => BusinessObject.Name ?? BusinessObject.FileName;

        public string FileName => BusinessObject.FileName;

        /// <summary>The thumbnail as drawn in the list, with the busy cogs over it while text is being read.</summary>
        public Image DisplayThumbnailImage
        {
            get { return _displayThumbnailImage ?? SourceImage; }
            set
            {
                _displayThumbnailImage = value;
                OnPropertyChanged(nameof(DisplayThumbnailImage));
            }
        }
    }
}
