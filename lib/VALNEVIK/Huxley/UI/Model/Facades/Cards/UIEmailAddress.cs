namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>An e-mail address of a card's location offered for an e-mail, ticked when it is to be sent to.</summary>
    public class UIEmailAddress
    {
        public string LocationName { get; set; }
        public string EmailAddress { get; set; }
        public bool Checked { get; set; }
        /// <summary>Whether the address was among those to send to when offered.</summary>
        public bool WasInUse { get; set; }
    }
}
