using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The e-mail assistant's context. The preferences, with their default send e-mail profile, are
    /// edited on a copy of the file's settings record; saving writes them back and keeps each default
    /// invoice form named by its form type.
    /// </summary>
    public class CompanySendEmailProfileContext : ContainerProcessContext<ICompanySendEmailProfileContainer>, ICompanySendEmailProfileContext
    {
        public CompanySendEmailProfileContext(IUIContext session) : base(session)
        {
            Container = new CompanySendEmailProfileContainer
            {
                CompanyPreferences = (IIntCompanyPreferences)CreateService<ICompanyPreferencesService>().GetPreferences()
            };
        }

        protected override object SaveContainer(ICompanySendEmailProfileContainer container)
        {
            CreateService<ICompanyPreferencesService>().SetPreferences(container.CompanyPreferences);
            if (container.DefaultInvoiceFormValues != null)
            {
                var forms = CreateService<ICompanyDefaultFormContainerService>();
                foreach (var pair in container.DefaultInvoiceFormValues)
                {
                    CompanyDefaultFormType formType;
                    if (Enum.TryParse(pair.Key, out formType))
                        forms.SetStoredLastUsedFormsValue(formType, pair.Value);
                }
            }
            return container.CompanyPreferences;
        }
    }
}
