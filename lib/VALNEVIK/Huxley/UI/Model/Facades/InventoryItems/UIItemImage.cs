using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>The picture of an item; a picture without image data removes the stored one on save.</summary>
    public class UIItemImage : UIObject<IItemImage>
    {
        public UIItemImage()
        {
        }

        public UIItemImage(IItemImage image) : base(image)
        {
        }

        public byte[] ItemImage
        {
            get { return BusinessObject.ItemImage; }
            set { BusinessObject.ItemImage = value; OnPropertyChanged(nameof(ItemImage)); }
        }
    }
}
