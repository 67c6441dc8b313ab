namespace AccountRight.UpdateServices
{
    /// <summary>A value kept on this computer between runs of the program.</summary>
    public interface ILocalStorage<T> where T : class
    {
        T Load();
        void Save(T item);
    }
}
