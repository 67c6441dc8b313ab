using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Builds what goes with a purchase being entered.</summary>
    public interface IPurchaseContainerService : IServiceBase
    {
        /// <summary>A supplier payment, not yet recorded, of the amount paid on the order now, out of the bank or the electronic payments account; null when nothing is paid.</summary>
        IPayBillEvent CreatePayBillEvent(bool isBank, int bankAccountId, int electronicPaymentAccountId, IPurchaseOrder order, decimal paidToday, decimal paidTodayForeign, string memo, bool setEventId);
    }
}
