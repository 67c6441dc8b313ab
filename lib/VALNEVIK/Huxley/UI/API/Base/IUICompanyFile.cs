namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A company file as the screens know it.</summary>
    public interface IUICompanyFile
    {
    }
}
