namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>An update on offer as its notice shows it.</summary>
    public interface IUIUpdateInfo
    {
        string NewVersionDetailText { get; }
        string HTMLForNotificationWindowDetail { get; }
    }
}
