namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    /// <summary>The library the browser shows: this computer's library folder, a network library or online files.</summary>
    public enum SelectedLibrary
    {
        MyComputer,
        MyLocalLibrary = MyComputer,
        Network,
        NetworkServer = Network,
        Online
    }
}
