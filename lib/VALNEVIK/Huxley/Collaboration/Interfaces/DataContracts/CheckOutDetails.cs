namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>Whether an online company file is checked out, at which revision, and by whom.</summary>
    public class CheckOutDetails
    {
        public bool IsCheckedOut { get; set; }
        public int CheckOutRevision { get; set; }
        public string CheckedInOutUser { get; set; }
    }
}
