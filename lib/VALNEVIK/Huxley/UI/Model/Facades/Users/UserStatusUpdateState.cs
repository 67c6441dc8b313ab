namespace VALNEVIK.Huxley.UI.Model.Facades.Users
{
    /// <summary>The change of a user's active state waiting to be saved.</summary>
    public enum UserStatusUpdateState
    {
        None,
        MakeActive,
        MakeInactive
    }
}
