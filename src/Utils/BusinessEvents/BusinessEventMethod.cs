/*
 * Passes requests to show a business event in the UI straight to the presenter given at
 * construction, with the context and event id unchanged.
 */
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Business_Events;
using VALNEVIK.Huxley.UI.Controllers.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents
{
	public class BusinessEventMethod : IBusinessEventMethod
	{
		private readonly IUIViewPresenter _presenter;

		public BusinessEventMethod(IUIViewPresenter presenter)
		{
			_presenter = presenter;
		}

		public void ShowUIViewBusinessEvent(IUIContext context, int businessEventId)
		{
			_presenter.ShowUIViewBusinessEvent(context, businessEventId);
		}
	}
}
