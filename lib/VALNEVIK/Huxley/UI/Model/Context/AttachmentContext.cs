namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>How documents attached to records are asked for.</summary>
    public static class AttachmentContext
    {
        /// <summary>The most record ids asked about in one attachment count request.</summary>
        public const int PageSizeOfHasAttachmentIndicatorRequestCall = 200;
    }
}
