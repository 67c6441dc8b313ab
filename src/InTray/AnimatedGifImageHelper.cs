/*
 * Steps through the frames of a multi-frame image, such as an animated GIF, using its first frame
 * dimension. GetNextFrame moves a frame cursor by one step. At the ends the cursor either wraps to
 * frame 0 or, with ReverseAtEnd set, changes direction. Each frame is returned as a clone.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
	public class AnimatedGifImageHelper
	{
		private readonly Image _gifImage;
		private readonly FrameDimension _dimension;
		private readonly int _frameCount;
		private int _currentFrame = -1;
		private bool _reverseAtEnd;
		private int _step = 1;

		public AnimatedGifImageHelper(string path) : this(Image.FromFile(path)) { }

		public AnimatedGifImageHelper(Image animatedGif)
		{
			_gifImage = animatedGif;
			_dimension = new FrameDimension(_gifImage.FrameDimensionsList[0]);
			_frameCount = _gifImage.GetFrameCount(_dimension);
		}

		public bool ReverseAtEnd
		{
			get
			{
				return _reverseAtEnd;
			}
			set
			{
				_reverseAtEnd = value;
			}
		}

		public Image GetNextFrame()
		{
			_currentFrame += _step;

			if (_currentFrame >= _frameCount || _currentFrame < 0)
			{
				if (_reverseAtEnd)
				{
					// The direction flips and the cursor steps back, so each end frame repeats
					// once. With 3 frames the sequence is 0,1,2,2,1,0,0,1.
					_step *= -1;
					_currentFrame += _step;
				}
				else
				{
					_currentFrame = 0;
				}
			}

			return GetFrame(_currentFrame);
		}

		public Image GetFrame(int index)
		{
			_gifImage.SelectActiveFrame(_dimension, index);
			// SelectActiveFrame changes the shared image, so the clone keeps this frame intact
			// after later calls.
			return (Image)_gifImage.Clone();
		}

	}
}
