namespace VALNEVIK.Huxley.API.Services.ImportExport
{
    /// <summary>A file sent to the file import service: its contents, how they are laid out, and what to make of them.</summary>
    public class ImportFileRequest
    {
        public ImportSettings Settings { get; set; }
        public ImportDelimiter Delimiter { get; set; }
        public bool ContainsHeader { get; set; }
        public byte[] FileContents { get; set; }
    }
}
