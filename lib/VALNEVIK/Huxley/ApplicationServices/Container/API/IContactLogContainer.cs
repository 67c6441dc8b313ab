using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A contact log saved in one process.</summary>
    public interface IContactLogContainer : IObjectContainer
    {
        IContactLog ContactLog { get; set; }
    }
}
