using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The company's preferences with their default send e-mail profile, and the default invoice forms, saved together.</summary>
    public interface ICompanySendEmailProfileContainer : IObjectContainer
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
        IEnumerable<KeyValuePair<string, string>> DefaultInvoiceFormValues { get; set; }
    }
}
