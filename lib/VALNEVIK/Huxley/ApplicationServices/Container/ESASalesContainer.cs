/*
 * Gathers sales and purchases state: preferences, company settings and default account settings.
 * Customer summaries come with their sale register summaries and their linked account and total
 * balances. Supplier summaries come with purchase register summaries and a linked account balance
 * only. Every balance is a decimal that starts at zero.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ESASalesContainer : IESASalesContainer
    {
        public IIntCompanyPreferences CompanyPreferences { get; set; }
        public IUserPreferences UserPreferences { get; set; }
        public ICompanySettings CompanySettings { get; set; }
        public IList<IDefaultAccountSetting> DefaultAccountSettingList { get; set; }
        public IEnumerable<ICardSummary> Customers { get; set; }
        public IEnumerable<ISaleRegisterSummary> SalesRegisterSummary { get; set; }
        public decimal CustomerLinkedAccountBalance { get; set; }
        public decimal CustomerTotalBalance { get; set; }
        public IEnumerable<ICardSummary> Suppliers { get; set; }
        public IEnumerable<IPurchaseRegisterSummary> PurchaseRegisterSummary { get; set; }
        public decimal SupplierLinkedAccountBalance { get; set; }
    }
}
