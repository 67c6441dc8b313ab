namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>A company file on this computer, by its path.</summary>
    public class HuxleyConnectionInformation : IHuxleyConnectionInformation, IHuxleyConnection
    {
        public HuxleyConnectionInformation(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public IHuxleyConnection CreateConnection()
        {
            return this;
        }
    }
}
