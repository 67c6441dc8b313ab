namespace VALNEVIK.Huxley.MsOffice.Integration
{
    /// <summary>The kinds of file merge data can be exported to.</summary>
    public enum DataExportType
    {
        Excel,
        Tab,
        Html,
        FixedFileFormat,
        CommaSeperated = Excel,
        TabDelimited = Tab,
        HTML = Html,
        FixedWidth = FixedFileFormat
    }
}
