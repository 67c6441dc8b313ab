namespace VALNEVIK.Huxley.BusinessLayer.Framework.Utilities
{
    /// <summary>Where a company file is and how to open it.</summary>
    public interface IHuxleyConnectionInformation
    {
        string FilePath { get; }
        VALNEVIK.Huxley.API.Core.ICompanyFile CreateConnection();
    }
}
