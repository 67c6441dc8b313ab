namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring schedule that reminds the user rather than recording by itself.</summary>
    public interface ISubPeriodicSchedule : IPeriodicSchedule
    {
    }
}
