/*
 * Declares how request URIs and parameter strings for product messages are built.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface IProductMessageRequestHelper
	{
		Uri Construct();
		string GetParameter();
		/// <summary>
		/// Matches the arguments of IProductMessageRequest.Seen.
		/// </summary>
		string GetParameter(IProductMessage message, bool ignore);
	}
}
