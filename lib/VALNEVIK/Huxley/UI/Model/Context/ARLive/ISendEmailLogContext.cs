/*
 * Declares one query, the sent e-mail log entries a log container selects, which
 * SendEmailLogContext answers through the sent e-mail log service.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>The sent e-mail log's context.</summary>
    public interface ISendEmailLogContext : IUIContext
    {
        IEnumerable<ISentEmailLogProjection> GetEmailLogProjections(ISentEmailLogContainer container);
    }
}
