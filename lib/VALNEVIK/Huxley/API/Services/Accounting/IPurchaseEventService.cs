using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IPurchaseEventService : IEventService<IPurchaseEvent>
    {
        void UpdateDocumentAction(int[] ids, DocumentAction documentAction);
    }
}
