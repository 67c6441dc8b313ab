/*
 * Holds a settable sequence of account summaries that stays null until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class AccountListContainer : IAccountListContainer
    {
        public IEnumerable<IAccountsSummary> Accounts { get; set; }
    }
}
