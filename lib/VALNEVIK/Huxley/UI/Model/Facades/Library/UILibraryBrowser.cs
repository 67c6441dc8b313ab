/*
 * Keeps the browser's choices and listed items in one bindable object. Each setter stores its
 * value and then raises PropertyChanged for its own name. The library, server and item-list
 * setters also raise their own events, so listeners can reload on those alone. The flags below are
 * plain auto-properties that notify no one, so a view sees a change only when it reads them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    /// <summary>The library browser's state: the library and server chosen, their items and the item chosen.</summary>
    public class UILibraryBrowser : INotifyPropertyChanged
    {
        private SelectedLibrary _selectedLibrary;
        private UILibraryServerAddress _selectedServer;
        private IList<UILibraryItem> _libraryItems = new List<UILibraryItem>();
        private UILibraryItem _selectedLibraryItem;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SelectedLibraryChanged;
        public event EventHandler SelectedServerChanged;
        public event EventHandler LibraryItemsUpdated;

        public SelectedLibrary SelectedLibrary
        {
            get => _selectedLibrary;
            // The field is set before either notice, so handlers reading SelectedLibrary already
            // see the new value. Both notices fire even when the same value is set again.
            set { _selectedLibrary = value; OnPropertyChanged(nameof(SelectedLibrary)); SelectedLibraryChanged?.Invoke(this, EventArgs.Empty); }
        }

        public UILibraryServerAddress SelectedServer
        {
            get => _selectedServer;
            set { _selectedServer = value; OnPropertyChanged(nameof(SelectedServer)); SelectedServerChanged?.Invoke(this, EventArgs.Empty); }
        }

        public IList<UILibraryItem> LibraryItems
        {
            get => _libraryItems;
            // A null list is stored as an empty one, so readers never get null.
            // LibraryItemsUpdated fires after PropertyChanged every time the setter runs.
            set { _libraryItems = value ?? new List<UILibraryItem>(); OnPropertyChanged(nameof(LibraryItems)); LibraryItemsUpdated?.Invoke(this, EventArgs.Empty); }
        }

        public UILibraryItem SelectedLibraryItem
        {
            get => _selectedLibraryItem;
            set { _selectedLibraryItem = value; OnPropertyChanged(nameof(SelectedLibraryItem)); }
        }

        /// <summary>The item to choose first: the one like the pattern given when opening, else the first company file.</summary>
        public UILibraryItem DefaultLibraryItem => LibraryItems.FirstOrDefault(i => DefaultLibraryItemPattern != null && i.Path == DefaultLibraryItemPattern.Path)
            ?? LibraryItems.FirstOrDefault(i => i.Type == LibraryItemType.File || i.Type == LibraryItemType.CompanyFile);

        /// <summary>
        /// Only its Path is compared, with exact case-sensitive string equality. When it is null or
        /// no item matches, DefaultLibraryItem falls back to the first File or CompanyFile item, or
        /// to null for an empty list.
        /// </summary>
        public UILibraryItem DefaultLibraryItemPattern { get; set; }
        public LibraryBrowserActionParameter ScreenMode { get; set; }
        public bool IsOnlineProduct { get; set; }
        public bool IsMyComputerVisible { get; set; }
        public bool HasNetworkServers { get; set; }
        public bool IsBusyLoadingLibraryItems { get; set; }
        public bool CanConnectToLibrary { get; set; }
        public bool VersionMismatch { get; set; }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
