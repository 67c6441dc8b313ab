namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>A screen's panel that keeps changes of its own until its Save (a user's details, a role's): whether it has any, that save, and their drop, asked about as its screen closes.</summary>
    public interface IKeepsChanges
    {
        bool IsChanged { get; }

        bool SaveChanges();

        void DropChanges();
    }
}
