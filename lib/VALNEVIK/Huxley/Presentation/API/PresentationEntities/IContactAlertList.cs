using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A contact log whose recontact date has come: someone to get back to.</summary>
    public interface IContactAlertList
    {
        int Id { get; }
        int CardId { get; }
        string CardName { get; }
        DateTime ContactDate { get; }
        DateTime RecontactDate { get; }
        string Notes { get; }
    }
}
