/*
 * Gives, read-only, the account summaries for an account list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IAccountListContainer : IObjectContainer
    {
        IEnumerable<IAccountsSummary> Accounts { get; }
    }
}
