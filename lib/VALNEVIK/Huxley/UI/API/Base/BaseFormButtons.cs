namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The buttons along the foot of a form.</summary>
    public enum BaseFormButtons
    {
        Save
    }
}
