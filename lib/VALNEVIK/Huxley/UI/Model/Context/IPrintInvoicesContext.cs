/*
 * Contract for the print-or-email invoices screen: containers, a cache reset and the secure
 * invoicing notice.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPrintInvoicesContext : IUIContext, IUIContainerProcessContext
    {
        bool IsPrintInvoiceEmailContext { get; }
        IPrintInvoicesContainer GetContainerObject();
        void ResetCachedObjects();
        bool IsSecureInvoicingNotificationEnabled();
        (string ErrMsg, List<BodyItem> BodyItems, List<ModalDialogButton> DialogButton) BuildSecureInvoicingDialogContent(Action redirectToHelpPage, int remainDays);
        IPrintInvoicesContainer GetPrintInvoicesBothContainer(IInvoiceSummaryFilter printFilter, IInvoiceSummaryFilter emailFilter);
    }
}
