using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ITransferMoneyEvent : IBusinessEventBase
    {
        DateTime DateOccurred { get; set; }
    }
}
