namespace VALNEVIK.Huxley.UI.Model.Facades
{
    /// <summary>Shows the wait cursor while work runs.</summary>
    public class UIWaitCursor
    {
    }
}
