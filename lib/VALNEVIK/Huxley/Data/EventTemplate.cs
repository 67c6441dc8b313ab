namespace VALNEVIK.Huxley.Data
{
    /// <summary>A recurring template: a stored copy of the transaction that each recording copies again.</summary>
    public class EventTemplate
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public bool? SaveChanges { get; set; }
        public bool IsCollected { get; set; }
        public object Event { get; set; }
    }
}
