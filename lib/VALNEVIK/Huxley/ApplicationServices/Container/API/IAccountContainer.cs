using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IAccountContainer : IObjectContainer
    {
        IAccount Account { get; set; }
        ProfitSplitStatus ProfitSplitStatus { get; }
    }
}
