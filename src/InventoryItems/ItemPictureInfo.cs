/*
 * Loads an image file and its file information for an item picture. HasImage stays false when the
 * path is empty, the file is absent or the image cannot be decoded.
 */
using System.Drawing;
using System.IO;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class ItemPictureInfo
	{
		private Image _image;
		private FileInfo _info;
        
        public ItemPictureInfo(string imageFilePath)
		{
			Clear();
			if (!string.IsNullOrEmpty(imageFilePath) && File.Exists(imageFilePath))
			{
				_info = new FileInfo(imageFilePath);
				// Image.FromFile reports an unreadable image format as OutOfMemoryException. In
				// that case Info and ImageSize still describe the file while Image stays null.
				try
				{
					_image = Image.FromFile(imageFilePath);
				}
				catch (System.OutOfMemoryException)
				{
				}
			}
		}
        
        public bool HasImage
		{
			get { return _image != null; }
		}

		public Image Image
		{
			get { return _image; }
		}

		public FileInfo Info
		{
			get { return _info; }
		}

		public long ImageSize
		{
			get
			{
				return Info != null ? Info.Length : 0;
			}
		}

		public string ImageName
		{
			get
			{
				return Info != null ? Info.Name : string.Empty;
			}
		}

		public void Clear()
		{
			_image = null;
			_info = null;
		}





	}
}
