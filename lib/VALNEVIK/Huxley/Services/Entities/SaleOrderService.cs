using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Orders: numbered and totalled when saved; they post nothing until made an invoice.</summary>
    public class SaleOrderService : StoreService<ISaleOrder, SaleOrder>, IIntSaleOrderService
    {
        public SaleOrderService(CompanyFileDatabase database) : base(database)
        {
        }

        public override ISaleOrder GetNewItem()
        {
            return new SaleOrder { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public override ISaleOrder InsertItem(ISaleOrder item, out IEnumerable<IValidationResult> results)
        {
            SaleRules.Prepare(Database, (SaleOrder)item, Records);
            ((SaleOrder)item).EventId = ((SaleOrder)item).InvoiceNumber;
            return base.InsertItem(item, out results);
        }

        public override ISaleOrder UpdateItem(ISaleOrder item, out IEnumerable<IValidationResult> results)
        {
            SaleRules.Prepare(Database, (SaleOrder)item, Records);
            return base.UpdateItem(item, out results);
        }

        protected override void OnSaving(SaleOrder record)
        {
            SaleRules.MoveNumberOn(Database, record);
        }

        protected override IEnumerable<IValidationResult> Validate(ISaleOrder item)
        {
            return SaleRules.Check(Database, (SaleOrder)item, Records);
        }
    }
}
