using System;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationInventoryService : IServiceBase
    {
        decimal GetItemBeginningBalance(int itemId, DateTime dateFrom);
    }
}
