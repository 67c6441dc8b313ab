namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The sales numbering screen's record.</summary>
    public interface IUISalesNumbering
    {
        bool UseSeparateNumbering { get; }
    }
}
