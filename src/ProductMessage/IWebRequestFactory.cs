/*
 * Declares a factory that returns a System.Net.WebRequest for a given Uri.
 */
using System;
using System.Net;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface IWebRequestFactory
	{
		WebRequest Create(Uri requestUri);
	}
}
