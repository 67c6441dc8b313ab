/*
 * Gives the transfer-money template interface a class whose members all come from EventTemplate.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class TransferMoneyEventTemplate : EventTemplate, ITransferMoneyEventTemplate
    {
    }
}
