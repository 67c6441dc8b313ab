/*
 * Declares an empty banking controller that adds nothing to BaseController; all of its behaviour
 * comes from that base.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.Controllers;
using VALNEVIK.Huxley.UI.API.MVP.Bridges;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Decorators;
using VALNEVIK.Huxley.UI.Model.Facades.Reports;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Controllers.Reports;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class RegisterAccountController : BaseController
    {

    }
}
