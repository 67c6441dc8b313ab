/*
 * Declares two enums for company file check-in and checkout. CheckinMode is a flags enum whose
 * values 1, 2 and 4 are distinct bits, so modes can be combined with bitwise OR.
 * CheckoutCompanyFileStep takes the implicit values 0 to 6 in declaration order.
 */
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Application;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using Huxley.Sync.Client;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    /// <summary>
    /// Because of [Flags], a combined value such as CompanyFileOpen | WorkOffline (5) prints as
    /// both names.
    /// </summary>
    [Flags]
    public enum CheckinMode
    {
        CompanyFileOpen = 1,
        CompanyFileClosed = 2,
        WorkOffline = 4
    }

    internal enum CheckoutCompanyFileStep
    {
        CheckoutStart,
        MarkOnlineFileReadOnlyDownload,
        MarkOnlineFileReadOnlySync,
        CheckoutOnlineFileDownload,
        CheckoutOnlineFileDownloadSync,
        MakeLocalFileReadWritable,
        MarkSnapshotFileReadOnly
    }
}
