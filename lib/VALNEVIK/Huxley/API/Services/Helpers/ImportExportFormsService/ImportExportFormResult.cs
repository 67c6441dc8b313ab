namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService
{
    /// <summary>What became of one form template in an import or export.</summary>
    public class ImportExportFormResult
    {
        public string FormName { get; set; }
        public bool Succeeded { get; set; }
        public string Message { get; set; }
    }
}
