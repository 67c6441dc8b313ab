namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>A library server the user can browse: its name and where to reach it.</summary>
    public class UILibraryServerAddress
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }
    }
}
