/*
 * Carries information about one company file to handlers of an event.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Welcome
{
    public class CompanyFileInfoEventArgs : EventArgs
    {
        public CompanyFileInformation CompanyFileInfo { get; set; }
    }
}
