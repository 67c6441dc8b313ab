/*
 * Holds the contact log the screen edits: a new log tied to a card, or a stored one loaded by id.
 * Each is wrapped in a ContactLogContainer and set as Container, which SaveContainer later stores
 * through the contact log service.
 */
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a contact log screen: holds the log being edited and saves it.</summary>
    public class ContactLogContext : ContainerProcessContext<IContactLogContainer>
    {
        public ContactLogContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ContactLogContext(IUIContext session) : base(session)
        {
        }

        public IContactLogContainer GetNewContainerObject(int cardId)
        {
            var contactLog = CreateService<IContactLogService>().GetNewItem();
            // The card is set before wrapping, so the new log belongs to that card from the start.
            contactLog.CardId = cardId;
            Container = new ContactLogContainer(contactLog);
            return Container;
        }

        public IContactLogContainer GetContainerObject(int contactLogId)
        {
            Container = new ContactLogContainer(CreateService<IContactLogService>().GetItemById(contactLogId));
            return Container;
        }

        protected override object SaveContainer(IContactLogContainer container)
        {
            var service = CreateService<IContactLogService>();
            // New logs are inserted and stored ones updated. The container then holds what the
            // service returned.
            container.ContactLog = container.ContactLog.IsNew ? service.InsertItem(container.ContactLog) : service.UpdateItem(container.ContactLog);
            return container.ContactLog;
        }
    }
}
