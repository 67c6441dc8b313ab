using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of a card screen: loads a new or stored card of a kind with its custom lists,
    /// picture, overdue amount and pay history, and saves the card with its registers, picture
    /// and pay history in one process.
    /// </summary>
    public class CardDetailContext : ContainerProcessContext<ICardContainer>, ICardDetailContext
    {
        public CardDetailContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public CardDetailContext(IUIContext session) : base(session)
        {
        }

        public int? SavedCardId { get; private set; }

        public ICardContainer GetNewContainerObject(CardType cardType)
        {
            var card = (Card)CreateService<ICardService>().GetNewItem();
            card.Type = cardType;
            Container = CreateContainer(card);
            return Container;
        }

        /// <summary>The stored card as the given kind, with its picture, overdue amount and pay history; no card when none is stored.</summary>
        public ICardContainer GetContainerObjectByType(CardType cardType, int cardId)
        {
            var card = CreateService<ICardService>().GetItemById(cardId);
            var container = CreateContainer(card);
            if (card != null)
            {
                var image = Database.Table<StoredCardImage>().FirstOrDefault(i => i.CardId == cardId);
                container.CardImage = image == null ? null : Database.Copy(image);
                container.Overdue = CreateService<IPresentationCardFileService>().GetCustomerCurrentlyPastDue(cardId);
                if (card.Type == CardType.Employee)
                {
                    container.EmployeePayrollCategoryRegisters = PayrollDetailsService.GetCalculatedPayHistory(cardId, 0);
                    var details = GetEmployeePayrollDetails(cardId);
                    if (details != null)
                    {
                        ((Card)card).PayrollDetails = details;
                        container.EmployeePayrollDetails = details;
                    }
                }
            }
            Container = container;
            return Container;
        }

        private IIntEmployeePayrollDetailsService PayrollDetailsService => CreateService<IIntEmployeePayrollDetailsService>(false);

        /// <summary>The stored payroll details of the employee card of that id; none when the employee has none.</summary>
        private IEmployeePayrollDetails GetEmployeePayrollDetails(int employeeId)
        {
            return PayrollDetailsService.GetAllItems().FirstOrDefault(d => d.EmployeeId == employeeId);
        }

        /// <summary>Each save starts from an empty container that the card screen and its tabs fill; the first to give a card gives the one saved.</summary>
        protected override ICardContainer ContainerToProcess()
        {
            return new CardContainer();
        }

        private CardContainer CreateContainer(ICard card)
        {
            var listType = CustomListKind(card?.Type ?? CardType.Customer);
            var lists = CreateService<ICustomListService>().GetCustomListByType(listType).ToList();
            var listIds = lists.Select(l => l.Id).ToList();
            return new CardContainer
            {
                Card = card,
                CustomFields = new List<string> { "Custom Field #1", "Custom Field #2", "Custom Field #3" },
                CustomLists = lists,
                CustomListValues = Database.Table<CustomListValue>().Where(v => listIds.Contains(v.CustomListId)).Select(Database.Copy).ToList(),
                NewAddress = CreateService<ICardService>().GetNewAddress(),
                PayrollSettings = CreateService<IPayrollSettingsService>()?.GetPayrollSettings(),
                EmployeePayrollDetails = (card as IEmployee)?.PayrollDetails,
                IsStpPhase2 = IsStpPhase2,
                EmployeePayrollCategoryRegisters = new List<IEmployeePayrollCategoryRegisters>()
            };
        }

        private static CustomListType CustomListKind(CardType cardType)
        {
            switch (cardType)
            {
                case CardType.Supplier:
                    return CustomListType.Supplier;
                case CardType.Employee:
                    return CustomListType.Employee;
                case CardType.Personal:
                    return CustomListType.Personal;
                default:
                    return CustomListType.Customer;
            }
        }

        public Dictionary<string, int> GetCount(List<string> cardUids)
        {
            var links = Database.Table<LinkedDocument>();
            return cardUids.Distinct().ToDictionary(uid => uid, uid => links.Count(l => l.BusinessEventUid == uid));
        }

        /// <summary>Saves a loaded card container as the card screen's save does.</summary>
        public object SaveContainerObject(ICardContainer container) => SaveContainer(container);

        /// <summary>
        /// Saves the card, then under its id its
        /// registers, its picture (kept, replaced or removed) and its pay category registers
        /// (the old ones cleared first when the pay history is reset); when asked, all the card's
        /// payments become taxable payments to report.
        /// </summary>
        protected override object SaveContainer(ICardContainer container)
        {
            var card = container.Card;
            var cards = CreateService<ICardService>();
            var saved = card.IsNew ? cards.InsertItem(card) : cards.UpdateItem(card);
            SavedCardId = saved.Id;

            if (container.CardRegisters != null)
            {
                CreateService<ICardRegisterService>().SetCardOnNewItems(saved.Id, container.CardRegisters.Where(r => r.IsNew).ToList());
            }

            var images = Database.Table<StoredCardImage>();
            var stored = images.FirstOrDefault(i => i.CardId == saved.Id);
            if (container.RemoveCardImage && stored != null)
            {
                images.Remove(stored);
            }
            else if (container.CardImage?.Image != null)
            {
                if (stored == null)
                {
                    images.Add(new StoredCardImage { Id = Database.NextId<StoredCardImage>(), CardId = saved.Id, Image = container.CardImage.Image });
                }
                else
                {
                    stored.Image = container.CardImage.Image;
                }
            }

            var registers = Database.Table<EmployeePayrollCategoryRegisters>();
            var detailsId = Database.Table<EmployeePayrollDetails>().FirstOrDefault(d => d.EmployeeId == saved.Id)?.Id;
            if (container.ShouldResetPayHistory && detailsId.HasValue)
            {
                foreach (var register in registers.Where(r => r.EmployeePayrollDetailsId == detailsId.Value).ToList())
                {
                    registers.Remove(register);
                }
            }
            foreach (var pair in detailsId.HasValue ? container.EmployeePayrollCategoryRegistersList ?? new List<KeyValuePair<IEmployeePayrollCategoryRegisters, decimal>>() : new List<KeyValuePair<IEmployeePayrollCategoryRegisters, decimal>>())
            {
                var register = Database.Copy((EmployeePayrollCategoryRegisters)pair.Key);
                register.EmployeePayrollDetailsId = detailsId.Value;
                var index = registers.ToList().FindIndex(r => r.Id == register.Id && register.Id != 0);
                if (index >= 0)
                {
                    registers[index] = register;
                }
                else
                {
                    register.Id = Database.NextId<EmployeePayrollCategoryRegisters>();
                    registers.Add(register);
                }
            }

            if (container.SetAllTransactionAsTaxablePaymentsReporting)
            {
                foreach (var payment in Database.Table<CashPayment>().Where(p => p.CardId == saved.Id))
                {
                    payment.TaxablePaymentsReporting = true;
                }
            }
            Database.Save();

            container.Card = saved;
            return saved;
        }
    }
}
