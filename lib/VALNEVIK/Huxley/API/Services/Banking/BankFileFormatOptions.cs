/*
 * Holds the name, file extension and online flag of one bank file format as settable properties.
 */
namespace VALNEVIK.Huxley.API.Services.Banking
{
    public class BankFileFormatOptions : IBankFileFormatOptions
    {
        public string Name { get; set; }
        public string FileExtension { get; set; }
        public bool IsOnline { get; set; }
    }
}
