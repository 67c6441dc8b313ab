namespace VALNEVIK.Huxley.API.Enums.MPS.ImportAssist
{
    /// <summary>The format of the import assist log of processed statements.</summary>
    public enum PaymentLogFileFormatType
    {
        Xml,
        Csv,
        UnknownFileFormat,
        XmlFileFormat = Xml
    }
}
