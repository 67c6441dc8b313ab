/*
 * Reads and saves the setup assistant's payroll page. The container is built once from the payroll
 * settings, the tax table service, the preferences, the employee cards and the linked accounts. It
 * is then kept in the base Container until a reset. ContainerToProcess hands that same instance to
 * the base process, so the save sees what the screen changed on it. Saving stores the preferences,
 * inserts or updates the payroll settings, and replaces the linked accounts when a list is given.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The setup assistant's payroll page: its container is read from the company file when first
    /// asked for (again after a reset); saving stores the preferences, the payroll settings (with the
    /// payroll categories every payroll needs, the first time) and the payroll linked accounts.
    /// </summary>
    public class ESAPayrollContext : ContainerProcessContext<IESAPayrollContainer>
    {
        public ESAPayrollContext(IUIContext session) : base(session)
        {
        }

        public new IESAPayrollContainer GetContainerObject()
        {
            // The first call reads the file, and later calls answer the kept container until it is
            // reset.
            return Container ?? (Container = ReadContainer());
        }

        protected override IESAPayrollContainer ContainerToProcess()
        {
            // The kept container is saved, not a fresh one, so it must already hold the screen's
            // edits.
            return GetContainerObject();
        }

        private IESAPayrollContainer ReadContainer()
        {
            var payroll = CreateService<IIntPayrollSettingsService>();
            var settings = payroll.GetPayrollSettings();
            var taxTables = CreateService<ITaxTableService>();
            return new ESAPayrollContainer
            {
                IsPayrollLoaded = taxTables.GetTaxTableRevisionDate(true) != null,
                HavePayrollSetting = settings != null,
                TaxTableRevisionDate = taxTables.GetTaxTableRevisionDate(false),
                CompanyPreferences = Settings,
                PayrollSettings = settings ?? payroll.GetNewItem(),
                AllEmployeeLookups = Database.Table<Data.Card>().Where(c => c.Type == CardType.Employee).Cast<ICardLookup>().ToList(),
                DefaultAccountSetting = CreateService<IDefaultAccountSettingsService>().GetDefaultAccounts().ToList()
            };
        }

        /// <summary>Deletes the employee's card; false when the card is kept (it has been used, or the deletion raised warnings).</summary>
        public bool DeleteEmployeeCard(int cardId)
        {
            try
            {
                IEnumerable<IValidationResult> warnings;
                // The warnings the deletion reports are not used. The answer is the service's own,
                // and a validation exception reads as false.
                return CreateService<ICardService>().DeleteItem(cardId, out warnings);
            }
            catch (HuxleyValidationException)
            {
                return false;
            }
        }

        protected override object SaveContainer(IESAPayrollContainer container)
        {
            CreateService<ICompanyPreferencesService>().SetPreferences(container.CompanyPreferences);
            var payroll = CreateService<IIntPayrollSettingsService>();
            if (container.PayrollSettings.IsNew)
            {
                // A current year of 0 is taken as unset and becomes the payroll year of today's
                // client date.
                container.PayrollSettings.CurrentYear = container.PayrollSettings.CurrentYear == 0 ? VALNEVIK.Huxley.Utilities.DateUtility.GetPayrollYear(VALNEVIK.Huxley.Utilities.DateUtility.TodayForClient()) : container.PayrollSettings.CurrentYear;
                // Only new settings go through the call that also adds the system payroll
                // categories, so those categories are added once.
                payroll.InsertPayrollSettingsAndSystemPayrollCategories(container.PayrollSettings);
            }
            else
            {
                payroll.UpdateItem(container.PayrollSettings);
            }
            // A null list means the page left the linked accounts as they were.
            if (container.DefaultAccountSetting != null)
            {
                CreateService<IDefaultAccountSettingsService>().UpdateDefaultAccounts(container.DefaultAccountSetting);
            }
            // The payroll settings are what the save answers as its saved object.
            return container.PayrollSettings;
        }
    }
}
