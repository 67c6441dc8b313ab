/*
 * Holds company preferences with default invoice form values stored as string pairs in a sequence,
 * which may repeat keys.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CompanySendEmailProfileContainer : ICompanySendEmailProfileContainer
    {
        public IIntCompanyPreferences CompanyPreferences { get; set; }
        public IEnumerable<KeyValuePair<string, string>> DefaultInvoiceFormValues { get; set; }
    }
}
