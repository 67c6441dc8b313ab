using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A business event: a transaction that posts to the journal.</summary>
    public interface IBusinessEventBase : IAggregateRoot
    {
        string EventId { get; }
        DateTime DateOccurred { get; }
        string Memo { get; }
    }
}
