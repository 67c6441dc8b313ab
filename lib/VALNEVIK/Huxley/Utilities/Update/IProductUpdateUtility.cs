namespace VALNEVIK.Huxley.Utilities.Update
{
    public interface IProductUpdateUtility
    {
        /// <summary>Starts a check for a newer version of the program; false when it could not start.</summary>
        bool CheckForUpdates();
    }
}
