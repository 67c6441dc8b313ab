using System.Drawing;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public class UIDocument : UIObject<IDocument>
    {
        private Image _sourceImage;

        public UIDocument()
        {
        }

        public UIDocument(IDocument document) : base(document)
        {
        }

        public IDocument Source => BusinessObject;

        public string DocumentId => BusinessObject.DocumentId;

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
    }
}
