namespace VALNEVIK.Huxley.UI.Controllers.Attachments
{
    /// <summary>Positions of the attachments screen's parameters in its EntityInfo.</summary>
    public enum QueryParameter
    {
        Relationship,
        Identity,
        InTrayLinkRemover
    }
}
