/*
 * Declares the service that builds a new card of each kind from a typed name. Insert then takes a
 * card and returns a card.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a card straight from the name typed into its lookup.</summary>
    public interface IEasyAddCardService : IServiceBase
    {
        ICard GetNewItem(string name, string defaultName);
        ICard GetNewCustomer(string name, bool isIndividual);
        ICard GetNewSupplier(string name, bool isIndividual);
        ICard GetNewEmployee(string name, bool isIndividual);
        ICard GetNewPersonal(string name, bool isIndividual);
        ICard Insert(ICard card);
    }
}
