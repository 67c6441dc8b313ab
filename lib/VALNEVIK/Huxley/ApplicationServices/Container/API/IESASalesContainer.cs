using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// What the sales and purchases pages of the setup assistant show and save as one: the preferences
    /// and settings they edit, the linked accounts, and the customers, suppliers and historical sales
    /// and purchases with the balances of their linked accounts.
    /// </summary>
    public interface IESASalesContainer : IObjectContainer
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
        IUserPreferences UserPreferences { get; set; }
        ICompanySettings CompanySettings { get; set; }
        IList<IDefaultAccountSetting> DefaultAccountSettingList { get; set; }
        IEnumerable<ICardSummary> Customers { get; }
        IEnumerable<ISaleRegisterSummary> SalesRegisterSummary { get; }
        decimal CustomerLinkedAccountBalance { get; }
        decimal CustomerTotalBalance { get; }
        IEnumerable<ICardSummary> Suppliers { get; }
        IEnumerable<IPurchaseRegisterSummary> PurchaseRegisterSummary { get; }
        decimal SupplierLinkedAccountBalance { get; }
    }
}
