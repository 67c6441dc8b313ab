using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>
    /// A <see cref="System.ComponentModel.IBindingList"/>, which allows for background refresh
    /// of its items.
    /// </summary>
    public interface IBindingListWithBackgroundRefresh : IBindingList
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance should refresh items in the background.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance should refresh items in the background; otherwise, <c>false</c>.
        /// </value>
        bool RefreshItemsInBackground { get; set; }

        /// <summary>
        /// Occurs when the background refresh has completed.
        /// </summary>
        event System.EventHandler BackgroundRefreshCompleted;
    }
}
