/*
 * Edits a UILibraryServerAddress in place for binding. Each setter writes the new name, address or
 * port to the wrapped server and then raises a change notice. No value is checked here, so an
 * empty name or a port of 0 is stored as given.
 */
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    /// <summary>A network library server the user adds or edits: its name, address and port.</summary>
    public class UINetworkLocation : UIObject<UILibraryServerAddress>
    {
        public UINetworkLocation()
        {
        }

        public UINetworkLocation(UILibraryServerAddress server) : base(server)
        {
        }

        public string Name
        {
            get => BusinessObject.Name;
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public string Address
        {
            get => BusinessObject.Address;
            set { BusinessObject.Address = value; OnPropertyChanged(nameof(Address)); }
        }

        public int Port
        {
            get => BusinessObject.Port;
            set { BusinessObject.Port = value; OnPropertyChanged(nameof(Port)); }
        }
    }
}
