/*
 * Declares a purchases print controller that derives from BaseController and adds nothing but a
 * parameterless constructor with an empty body. All of its behaviour and state therefore come from
 * BaseController.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Adoption;
using VALNEVIK.Huxley.API.ApplicationServices.CompanySettings;
using VALNEVIK.Huxley.API.ApplicationServices.Media;
using VALNEVIK.Huxley.API.ApplicationServices.Reporting;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.DataModel.CompanyFile.Purchases;
using VALNEVIK.Huxley.API.DataModel.Framework;
using VALNEVIK.Huxley.ApplicationServices.Adoption;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Media;
using VALNEVIK.Huxley.Collaboration.Interfaces.SWOActivity;
using VALNEVIK.Huxley.Common.Utility.Diagnostics;
using VALNEVIK.Huxley.Framework;
using VALNEVIK.Huxley.MsOffice.Integration;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Purchases;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Modal.ModalExport;
using VALNEVIK.Huxley.UI.Factories;
using VALNEVIK.Huxley.UI.Model.Adoption;
using VALNEVIK.Huxley.UI.Model.Facades.Adoption;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Resources.Finance;
using VALNEVIK.Huxley.UI.Resources.Sales;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class PrintPurchasesController : BaseController
    {
        /// <summary>
        /// The body is empty; only the implicit call to the base parameterless constructor runs.
        /// </summary>
        public PrintPurchasesController()
        {
        }
    }
}
