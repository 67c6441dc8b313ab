namespace VALNEVIK.Huxley.UI.Model.Facades.Sync
{
    /// <summary>The name offered for a company file whose name is already taken where it is being kept.</summary>
    public class UIDuplicateSyncFile
    {
        public string ProposedFileName { get; set; }
    }
}
