using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>A service of business events: records that post journal lines.</summary>
    public interface IEventService<T> : IBusinessObjectService<T> where T : class
    {
        IEnumerable<IJournalTransaction> PreviewEvent(T businessEvent);
        T GetReversal(T businessEvent);
        bool IsFinanciallyEditable(T businessEvent);
    }
}
