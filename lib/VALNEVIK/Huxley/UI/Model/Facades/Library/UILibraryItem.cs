namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    /// <summary>A folder or company file shown in the library browser.</summary>
    public class UILibraryItem
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public string ParentPath { get; set; }

        public bool IsOnlineFile { get; set; }
    }
}
