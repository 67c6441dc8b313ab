namespace VALNEVIK.Huxley.Data
{
    /// <summary>The subject and message last e-mailed with a card's statement, offered again next time.</summary>
    public class CardStatementEmail
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
