/*
 * Declares the pay liabilities screen's context. It loads kept, stored, reversal or new containers
 * and adds business rules to a container. It also sets up account properties, checks employee
 * payment lines, and exposes the id last updated.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPayLiabilitiesContext : IUIContext, IUIContainerProcessContext
    {
        IPayLiabilitiesContainer GetContainerObject();
        IPayLiabilitiesContainer GetContainerObject(int payLiabilityId);
        IPayLiabilitiesContainer GetReversalContainerObjectById(int payLiabilityId);
        IPayLiabilitiesContainer GetNewContainerObject();
        /// <summary>
        /// Adds the business rules to a container passed in from outside.
        /// </summary>
        void InjectBusinessRules(IPayLiabilitiesContainer container);
        void SetupAccountPropertiesById(int accountId);
        /// <summary>
        /// Takes a list of employee payment ids and returns an int result for them.
        /// </summary>
        int IsLinesToEventDeleted(IList<int> employeePaymentIds);
        int? UpdatedId { get; }
    }
}
