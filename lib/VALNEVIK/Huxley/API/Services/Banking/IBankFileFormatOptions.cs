namespace VALNEVIK.Huxley.API.Services.Banking
{
    /// <summary>A bank file format an electronic payment can be sent to the bank in.</summary>
    public interface IBankFileFormatOptions
    {
        string Name { get; }
        string FileExtension { get; }
        /// <summary>Whether the payment goes through the online payments service rather than a file.</summary>
        bool IsOnline { get; }
    }
}
