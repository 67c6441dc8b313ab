/*
 * Each container method replaces the base class's Container, so the last one fetched or created is
 * the one the screen works on and the one SaveContainer receives. The product list is loaded on
 * the first read of SuperProductsListStore and kept for the context's life.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Stubs.Payroll;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.ARLive.ABN;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>
    /// The session of a superannuation fund screen: loads the published fund list (marked failed
    /// when the list service cannot be reached), looks up ABNs online, and saves the fund.
    /// </summary>
    public class SuperannuationFundContext : ContainerProcessContext<ISuperannuationFundContainer>, ISuperannuationFundContext
    {
        /// <summary>
        /// Null until the store property is first read, and never reset after that.
        /// </summary>
        private ISuperProductsListStore _store;

        public SuperannuationFundContext(IUIContext session) : base(session)
        {
        }

        public bool FailedToLoadSuperProductsList { get; private set; }

        public ISuperProductsListStore SuperProductsListStore
        {
            get
            {
                if (_store == null)
                {
                    // Only InvalidOperationException is caught, and it only raises the flag; any
                    // other exception from Load propagates and leaves the store unset, so the next
                    // read tries again.
                    try
                    {
                        SuperProductsListServer.Load();
                    }
                    catch (InvalidOperationException)
                    {
                        FailedToLoadSuperProductsList = true;
                    }
                    // The store is created whether or not loading failed, so a failure is not
                    // retried on later reads; callers learn of it from
                    // FailedToLoadSuperProductsList.
                    _store = new SuperProductsList();
                }
                return _store;
            }
        }

        public ISuperannuationFundContainer GetContainerObject(int fundId)
        {
            Container = new SuperannuationFundContainer { SuperannuationFund = CreateService<ISuperannuationFundService>().GetItemById(fundId) };
            return Container;
        }

        public ISuperannuationFundContainer GetNewContainerObject()
        {
            Container = new SuperannuationFundContainer();
            return Container;
        }

        public AbnOnLineInformation GetAbnOnLineInformation(string abn)
        {
            return SuperProductsListServer.LookUpAbn(abn);
        }

        /// <summary>Stores the fund as a record of the file: a new one inserted, a stored one updated.</summary>
        protected override object SaveContainer(ISuperannuationFundContainer container)
        {
            // Round-tripping through JSON turns whatever implementation the container holds into a
            // new SuperannuationFund record, so the service never receives the screen's own
            // object.
            var record = JsonConvert.DeserializeObject<SuperannuationFund>(JsonConvert.SerializeObject(container.SuperannuationFund));
            var service = CreateService<ISuperannuationFundService>();
            // IsNew picks insert or update. The returned record then replaces the container's
            // fund, so later edits and saves work on the stored version.
            var saved = record.IsNew ? service.InsertItem(record) : service.UpdateItem(record);
            container.SuperannuationFund = saved;
            return saved;
        }
    }
}
