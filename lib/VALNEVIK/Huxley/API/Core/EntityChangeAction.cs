namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>What was done to a business object that a change notification tells of.</summary>
    public enum EntityChangeAction
    {
        Save,
        Update,
        Delete,
        Insert
    }
}
