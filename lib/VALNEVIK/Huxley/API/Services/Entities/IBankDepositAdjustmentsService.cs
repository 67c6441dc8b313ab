/*
 * Starts a bank deposit adjustments object for one account and saves it. Save returns the saved
 * object and its validation results through an out parameter.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IBankDepositAdjustmentsService : IServiceBase, IValidator
    {
        IBankDepositAdjustments GetNewItem(int accountId);
        IBankDepositAdjustments Save(IBankDepositAdjustments adjustments, out IEnumerable<IValidationResult> results);
    }
}
