using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A UI model over a stored record, known by its id.</summary>
    public interface IUIEntity : IUIObject
    {
        int Id { get; }
        bool IsNew { get; }
    }

    public interface IUIEntity<T> : IUIObject<T>, IUIEntity
    {
    }
}
