/*
 * A set of product message request values fixed at construction. The constructor takes every
 * value, and the read-only properties give them back unchanged.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    /// <summary>The body of a product message request: who is asking, from which installation and file, and which message was seen.</summary>
    public class JsonDataFormat
    {
        public JsonDataFormat(string region, int productCode, string version, string fileVersion, string serialNumber, string datafileId, string username, string messageId, bool ignore, string[] installedVersions)
        {
            Region = region;
            ProductCode = productCode;
            Version = version;
            FileVersion = fileVersion;
            SerialNumber = serialNumber;
            DatafileId = datafileId;
            Username = username;
            MessageId = messageId;
            Ignore = ignore;
            // The array is stored as passed, not copied, so later changes by the caller show
            // through.
            InstalledVersions = installedVersions;
        }

        public string Region { get; }
        public int ProductCode { get; }
        public string Version { get; }
        public string FileVersion { get; }
        public string SerialNumber { get; }
        public string DatafileId { get; }
        public string Username { get; }
        public string MessageId { get; }
        public bool Ignore { get; }
        public string[] InstalledVersions { get; }
    }
}
