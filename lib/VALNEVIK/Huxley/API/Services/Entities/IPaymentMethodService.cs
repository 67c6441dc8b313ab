/*
 * Gives payment methods the generic contract together with deletion and validation, plus a lookup
 * by description text.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IPaymentMethodService : IBusinessObjectService<IPaymentMethod>, IDeletingService, IValidator
    {
        IPaymentMethod GetPaymentMethodByDescription(string description);
    }
}
