using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    public interface IEmployeePaymentEvent : IBusinessEventBase
    {
        DateTime PaymentDate { get; }
    }
}
