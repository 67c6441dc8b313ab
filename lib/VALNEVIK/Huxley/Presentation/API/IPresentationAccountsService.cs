/*
 * Declares summary lists of the accounts of one account type: one shaped for the account wizard
 * and one for account summaries.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationAccountsService : IServiceBase
    {
        IEnumerable<IAccountWizardSummary> GetAccountWizardSummary(AccountType accountType);
        IEnumerable<IAccountsSummary> GetAccountsSummary(AccountType accountType);
    }
}
