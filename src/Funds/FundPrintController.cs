/*
 * Declares a funds print controller that has no members of its own; all its behaviour and state
 * come from BaseController.
 */
using AR.Common.Reporting;
using AR.Common.Reporting.Report;
using Huxley.Utilities.Localisation;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.MsOffice.Integration.Exceptions;
using VALNEVIK.Huxley.RF.API.Events;
using VALNEVIK.Huxley.RF.API.Events.Base;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Handlers.Print;
using VALNEVIK.Huxley.UI.API.Handlers.Text;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Misc;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Funds
{
    /// <summary>
    /// Any member reached through this type is inherited from BaseController.
    /// </summary>
    public class FundPrintController : BaseController
    {

    }
}
