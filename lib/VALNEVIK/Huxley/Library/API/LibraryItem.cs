namespace VALNEVIK.Huxley.Library.API
{
    /// <summary>A folder or company file of a library server's list, as the server sends it (XML).</summary>
    public class LibraryItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string ParentPath { get; set; }
        public bool IsFolder { get; set; }
    }
}
