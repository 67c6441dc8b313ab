/*
 * Extends the journal service with a lookup of one account's unreconciled transactions, taken as
 * of a given date.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntJournalService : IJournalService
    {
        IEnumerable<IJournalTransaction> FindUnreconciledTransactions(int accountId, DateTime date);
    }
}
