/*
 * Read-only view of one purchase register row; CardId is nullable.
 */
using System;
namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    public interface IUIPurchaseRegister
    {
        int Id { get; }
        string PurchaseType { get; }
        int? CardId { get; }
        DateTime DateOccurred { get; }
    }
}
