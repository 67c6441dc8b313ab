using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The picture of a card; a picture without image bytes removes the stored one on save.</summary>
    public class UICardImage : UIObject<ICardImage>
    {
        public UICardImage()
        {
        }

        public UICardImage(ICardImage image) : base(image)
        {
        }

        public byte[] Image
        {
            get { return BusinessObject.Image; }
            set { BusinessObject.Image = value; OnPropertyChanged(nameof(Image)); }
        }
    }
}
