namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A job as stored in the company file.</summary>
    public interface IIntJob : IJob
    {
    }
}
