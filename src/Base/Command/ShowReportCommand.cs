/*
 * Base for commands that show a report. It keeps the UI context given to the constructor and
 * leaves Execute to derived commands, which take their parameters through their own overloads
 * before calling it.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Logging;
using VALNEVIK.Huxley.UI.Framework.View;
using VALNEVIK.Huxley.UI.Model.Contracts;
using VALNEVIK.Huxley.UI.Model.Facades.DialogsMenus;
using System.Windows.Forms;
using VALNEVIK.Huxley.RF.API.Services;
using VALNEVIK.Huxley.RF.API.Services.ViewModels;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.RF.Framework;
namespace VALNEVIK.Huxley.UI.Controllers.Base.Command
{
    public abstract class ShowReportCommand : IShowUICommand
    {
        public abstract void Execute();

        protected ShowReportCommand(IUIContext context)
        {
            Context = context;
        }

        /// <summary>
        /// The public setter lets any caller replace the context that was given at construction.
        /// </summary>
        public IUIContext Context { get; set; }
    }
}
