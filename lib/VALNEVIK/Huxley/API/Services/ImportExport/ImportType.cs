namespace VALNEVIK.Huxley.API.Services.ImportExport
{
    /// <summary>The kinds of import the file import services take.</summary>
    public enum ImportType
    {
        BankingTransfers
    }
}
