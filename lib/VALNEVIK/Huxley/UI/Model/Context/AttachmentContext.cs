namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Settings of the requests for how many documents are attached to records.</summary>
    public static class AttachmentContext
    {
        public const int PageSizeOfHasAttachmentIndicatorRequestCall = 200;
    }
}
