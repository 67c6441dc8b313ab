/*
 * Contract with one call, sending to STP for a payment date with an auth token.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ISingleTouchPayrollContext : IUIContext
    {
        void SendToStp(DateTime paymentDate, string authToken);
    }
}
