/*
 * Supplies the view type, an identifier-to-item function, the target record and property, and the
 * new-lookup behaviour itself.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public interface IProcessNewLookupProvider
    {
        UIViewType ViewType { get; }

        Func<string, object> GetItemByIdentifier { get; }

        object TargetRecord();

        string TargetProperty();

        IProcessNewLookupItemBehavior Behavior { get; }
    }
}
