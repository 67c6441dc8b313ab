using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleEvent : IBusinessEventBase
    {
        int? CardId { get; }
        DateTime DateOccurred { get; }
        bool IsOpen { get; }
        bool IsHistorical { get; }
        bool CanApplySurcharge { get; set; }
    }
}
