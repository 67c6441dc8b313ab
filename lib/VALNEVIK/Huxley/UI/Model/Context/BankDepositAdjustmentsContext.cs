using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The bank and deposit adjustments screen's session: new adjustments for an account, saved as the screen fills them in.</summary>
    public class BankDepositAdjustmentsContext : ContainerProcessContext<IBankDepositAdjustmentsContainer>
    {
        public BankDepositAdjustmentsContext(IUIContext session) : base(session)
        {
        }

        private IBankDepositAdjustmentsService Adjustments => CreateService<IBankDepositAdjustmentsService>();

        public IBankDepositAdjustmentsContainer GetNewContainerObjectByAccountId(int accountId)
        {
            return Container = new BankDepositAdjustmentsContainer { BankDepositAdjustment = Adjustments.GetNewItem(accountId) };
        }

        /// <summary>A fresh container for the screen to fill; the saved one is kept to read the transactions recorded.</summary>
        protected override IBankDepositAdjustmentsContainer ContainerToProcess()
        {
            return Container = new BankDepositAdjustmentsContainer();
        }

        protected override object SaveContainer(IBankDepositAdjustmentsContainer container)
        {
            IEnumerable<IValidationResult> results;
            return container.BankDepositAdjustment == null ? null : Adjustments.Save(container.BankDepositAdjustment, out results);
        }
    }
}
