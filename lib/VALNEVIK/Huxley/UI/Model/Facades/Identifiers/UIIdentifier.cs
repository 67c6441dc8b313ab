namespace VALNEVIK.Huxley.UI.Model.Facades.Identifiers
{
    /// <summary>The company's contact identifiers, one tag per letter.</summary>
    public class UIIdentifier
    {
        public UIIdentifier(UITagList tags)
        {
            Tags = tags;
        }

        public UITagList Tags { get; }
    }
}
