/*
 * Declares a list controller that exposes one read-only dirty flag.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
	public interface IMulitpleActivitySlipListController
	{
		bool IsDirty { get; }
	}
}
