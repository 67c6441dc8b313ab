using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The setup assistant's payroll page: the payroll settings, the preferences, the employees and the linked accounts, saved as one.</summary>
    public interface IESAPayrollContainer : IObjectContainer
    {
        bool IsPayrollLoaded { get; }
        bool HavePayrollSetting { get; }
        DateTime? TaxTableRevisionDate { get; }
        IIntCompanyPreferences CompanyPreferences { get; set; }
        IPayrollSettings PayrollSettings { get; set; }
        IEnumerable<ICardLookup> AllEmployeeLookups { get; }
        IList<IDefaultAccountSetting> DefaultAccountSetting { get; set; }
    }
}
