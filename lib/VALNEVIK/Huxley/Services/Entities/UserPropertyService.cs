using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Named text and number settings kept in the company file (such as the form last chosen for a kind of form).</summary>
    public class UserPropertyService : IUserPropertyService
    {
        private readonly CompanyFileDatabase _database;

        public UserPropertyService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IBusinessObject GetPropertyByName(string name)
        {
            return _database.Table<UserPropertyString>().Cast<IUserProperty>().Concat(_database.Table<UserPropertyInt>()).FirstOrDefault(p => p.Name == name);
        }

        public IUserPropertyString GetNewUserPropertyString(string name, int userId, string value)
        {
            return new UserPropertyString { Name = name, UserId = userId, Value = value };
        }

        public IUserPropertyInt GetNewUserPropertyInt(string name, int userId, int value)
        {
            return new UserPropertyInt { Name = name, UserId = userId, Value = value };
        }

        public void InsertProperty(IBusinessObject property)
        {
            if (property is UserPropertyString text)
            {
                text.Id = _database.NextId<UserPropertyString>();
                _database.Table<UserPropertyString>().Add(text);
            }
            else if (property is UserPropertyInt number)
            {
                number.Id = _database.NextId<UserPropertyInt>();
                _database.Table<UserPropertyInt>().Add(number);
            }
            _database.Save();
        }

        public void UpdateProperty(IBusinessObject property)
        {
            Replace(_database.Table<UserPropertyString>(), property as UserPropertyString);
            Replace(_database.Table<UserPropertyInt>(), property as UserPropertyInt);
            _database.Save();
        }

        private static void Replace<T>(IList<T> table, T record) where T : class, IBusinessObject
        {
            var index = record == null ? -1 : table.ToList().FindIndex(r => r.Id == record.Id);
            if (index >= 0)
            {
                table[index] = record;
            }
        }
    }
}
