namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>Where a company file is and how to open it.</summary>
    public interface IHuxleyConnectionInformation
    {
        string FilePath { get; }
        VALNEVIK.Huxley.API.Core.ICompanyFile CreateConnection();
    }
}
