/*
 * Gathers payroll setup state: flags for whether payroll is loaded and has settings, a nullable
 * tax table revision date, company preferences, payroll settings, all employee lookups and default
 * account settings. Reference properties start null and both flags start false.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ESAPayrollContainer : IESAPayrollContainer
    {
        public bool IsPayrollLoaded { get; set; }
        public bool HavePayrollSetting { get; set; }
        public DateTime? TaxTableRevisionDate { get; set; }
        public IIntCompanyPreferences CompanyPreferences { get; set; }
        public IPayrollSettings PayrollSettings { get; set; }
        public IEnumerable<ICardLookup> AllEmployeeLookups { get; set; }
        public IList<IDefaultAccountSetting> DefaultAccountSetting { get; set; }
    }
}
