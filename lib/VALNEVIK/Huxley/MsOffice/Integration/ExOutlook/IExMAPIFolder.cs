namespace VALNEVIK.Huxley.MsOffice.Integration.ExOutlook
{
    /// <summary>A contact folder of the mail program: the default contacts folder and the folders under it.</summary>
    public interface IExMAPIFolder
    {
        string Name { get; }
        IExItems Items { get; }
        /// <summary>The folder of that name under this one; null when there is none.</summary>
        IExMAPIFolder GetFolder(string name);
        IExMAPIFolder AddFolder(string name);
    }
}
