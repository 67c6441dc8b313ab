namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The buttons a screen's form shows.</summary>
    public enum FormButtonsStates
    {
        None,
        CloseButton,
        AddEdit
    }
}
