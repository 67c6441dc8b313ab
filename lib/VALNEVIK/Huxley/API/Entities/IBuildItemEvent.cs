using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A build of items: components taken out of stock (lines below zero) and the items made from them put in.</summary>
    public interface IBuildItemEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        IList<IBuildItemEventLine> Lines { get; set; }
    }
}
