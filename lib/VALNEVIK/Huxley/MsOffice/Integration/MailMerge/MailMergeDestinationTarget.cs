namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>Where a mail merge's result goes.</summary>
    public enum MailMergeDestinationTarget
    {
        Window,
        BrandNewDocument,
        NewDocument,
        New,
        EMail,
        File
    }
}
