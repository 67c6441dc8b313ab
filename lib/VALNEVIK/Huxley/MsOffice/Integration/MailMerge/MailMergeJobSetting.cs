namespace VALNEVIK.Huxley.MsOffice.Integration.MailMerge
{
    /// <summary>How one mail merge is run: from which template, into what and where.</summary>
    public class MailMergeJobSetting : IMailMergeJobSetting
    {
        public MailMergeDocType DestinationDocType { get; set; }
        public MailMergeDestinationTarget DestinationTargetType { get; set; }
        public string TemplateName { get; set; }
        public bool ShowMergeDocument { get; set; }
        public bool SaveMergeDocument { get; set; }
    }
}
