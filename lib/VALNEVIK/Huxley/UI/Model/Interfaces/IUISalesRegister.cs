using System;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    public interface IUISalesRegister
    {
        int Id { get; }
        string SaleType { get; }
        int? CardId { get; }
        UICardLookup Card { get; }
        DateTime DateOccurred { get; }
        /// <summary>The card whose address the sale is sent to; with setAddress its first address becomes the sale's.</summary>
        void SetCardForAddress(UICardLookup card, bool setAddress);
    }
}
