namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>How one mail merge is run: from which template, into what and where.</summary>
    public interface IMailMergeJobSetting
    {
        MailMergeDocType DestinationDocType { get; set; }
        MailMergeDestinationTarget DestinationTargetType { get; set; }
        string TemplateName { get; set; }
        bool ShowMergeDocument { get; set; }
        bool SaveMergeDocument { get; set; }
    }
}
