namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>What a mail merge makes.</summary>
    public enum MailMergeDocType
    {
        Word,
        Document,
        FormLetters,
        Printer
    }
}
