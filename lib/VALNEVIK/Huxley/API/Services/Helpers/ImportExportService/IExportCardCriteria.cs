namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    public interface IExportCardCriteria : IExportCriteria
    {
        /// <summary>Identifier letters; only cards with one of them are taken.</summary>
        string Identifiers { get; set; }
        string Postcode { get; set; }
    }
}
