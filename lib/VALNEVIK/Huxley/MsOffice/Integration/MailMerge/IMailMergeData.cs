namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>A row of mail merge data: its fields are the properties marked MailMergeFieldFormat.</summary>
    public interface IMailMergeData
    {
    }
}
