namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring transaction's schedule, known by its name.</summary>
    public interface ISchedule
    {
        string Name { get; set; }
    }
}
