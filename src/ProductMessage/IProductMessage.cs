/*
 * Declares a product message: its content id, an announcement Uri and a trigger string.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface IProductMessage
	{
		string ContentId { get; set; }
		Uri AnnouncementUrl { get; set; }
		string Trigger { get; set; }
	}
}
