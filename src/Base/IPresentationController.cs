/*
 * Defines a disposable controller that exposes a bindable data view, a flag for whether that view
 * is loaded, a completion event, a worker flag and a refresh call.
 */
using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public interface IPresentationController : System.IDisposable
    {
        IBindingList DataView { get; }
        bool IsDataViewLoaded { get; }
        event System.EventHandler LoadCompleted;
        bool UseWorker { get; }

        void RefreshDataView();
    }
}
