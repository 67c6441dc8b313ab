/*
 * Contract, disposable, for asking whether check-out, check-in and undo check-out are available or
 * enabled, and for reading check-out details by online company file id.
 */
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public interface ICheckInOutHelper : IDisposable
    {
        bool IsLocalFileCheckedOut(string companyFileName);

        bool IsCheckOutAvailable();

        bool IsCheckOutEnabled();

        bool IsCheckInAvailable();

        bool IsCheckInEnabled();

        bool IsUndoCheckOutAvailable();

        CheckOutDetails GetCheckoutDetails(Guid onlineCompanyFileId);
    }
}
