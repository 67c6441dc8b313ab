using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers;
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers
{
	/// <summary>
	/// BaseController which maintains the state of the main
	/// form UI model.
	/// </summary>
	public class MainFormContainerController : BaseController
	{
	}
}
