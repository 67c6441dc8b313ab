using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The contact identifier tags saved together in one process.</summary>
    public interface IIdentifierContainer : IObjectContainer
    {
        IList<ITag> IdentifierList { get; }
    }
}
