namespace AccountRight.UpdateServices.Model
{
    /// <summary>How an update of the program stands: whether one is on offer, its version and its release notes.</summary>
    public class UpdateState
    {
        public static UpdateState Unavailable => new UpdateState();

        public bool IsAvailable => NewVersion != null;
        public string NewVersion { get; set; }
        public string ReleaseNotesHtml { get; set; }
    }
}
