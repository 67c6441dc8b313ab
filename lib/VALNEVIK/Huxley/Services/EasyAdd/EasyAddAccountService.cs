using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EasyAdd
{
    public class EasyAddAccountService : IEasyAddAccountService
    {
        private readonly AccountService _service;

        public EasyAddAccountService(CompanyFileDatabase database)
        {
            _service = new AccountService(database);
        }

        /// <summary>
        /// A detail account from a number such as "1-2300": the first digit is the account type and
        /// the digits after it the number within that type. Its sub-type is that of the type's other
        /// detail accounts, when there are any.
        /// </summary>
        public IAccount InsertNewAccount(string accountNumber, string accountName)
        {
            var digits = new string(accountNumber.Where(char.IsDigit).ToArray());
            var account = _service.GetNewItem();
            account.AccountType = digits.Length > 0 ? (AccountType)(digits[0] - '0') : AccountType.Undefined;
            account.AccountNumber = digits.Length > 0 ? digits.Substring(1) : string.Empty;
            account.Name = accountName;
            var sibling = _service.GetAccountsByAccountType(account.AccountType).FirstOrDefault(a => !a.IsHeader);
            if (sibling != null)
            {
                account.SubType = sibling.SubType;
            }
            return _service.InsertItem(account);
        }
    }
}
