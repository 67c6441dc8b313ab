/*
 * Keeps named per-user settings in three tables, one each for bool, int and string values, matched
 * by user id and name. Lookups by name use UserId, so the session must set it before
 * GetPropertyByName is called. They try the bool table, then int, then string. Inserts and updates
 * both go through Store, which works out the table from the runtime class of the object given.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Named settings of the signed-in user. A yes/no setting the user has never answered reads as
    /// an unsaved one with no value.
    /// </summary>
    public class UserPropertyService : IUserPropertyService
    {
        /// <summary>
        /// Only names listed here get the blank bool. Any other name with no stored row gives null.
        /// </summary>
        private static readonly string[] YesNoSettings = { "PromptAssignUserRoles" };
        private readonly CompanyFileDatabase _database;

        public UserPropertyService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The signed-in user; the session sets it.</summary>
        public int UserId { get; set; }

        public IBusinessObject GetPropertyByName(string name)
        {
            // The first table holding that name wins. A name stored both as a bool and as an int
            // comes back as the bool.
            return Find<UserPropertyBool>(name) ?? Find<UserPropertyInt>(name) ?? (IBusinessObject)Find<UserPropertyString>(name)
                ?? (YesNoSettings.Contains(name) ? new UserPropertyBool { UserId = UserId, Name = name } : null);
        }

        public IUserPropertyString GetNewUserPropertyString(string name, int userId, string value)
        {
            return new UserPropertyString { Name = name, UserId = userId, Value = value };
        }

        public IUserPropertyInt GetNewUserPropertyInt(string name, int userId, int value)
        {
            return new UserPropertyInt { Name = name, UserId = userId, Value = value };
        }

        public IUserPropertyBool GetNewUserPropertyBool(string name, int userId, bool value)
        {
            return new UserPropertyBool { Name = name, UserId = userId, Value = value };
        }

        /// <summary>Every setting kept for the user, of any kind.</summary>
        public IEnumerable<IUserProperty> GetAllProperties(int userId)
        {
            // Lists bool settings first, then int, then string settings. ToList runs the three
            // queries here rather than when the result is enumerated.
            return _database.Table<UserPropertyBool>().Where(p => p.UserId == userId).Select(_database.Copy).Cast<IUserProperty>()
                .Concat(_database.Table<UserPropertyInt>().Where(p => p.UserId == userId).Select(_database.Copy))
                .Concat(_database.Table<UserPropertyString>().Where(p => p.UserId == userId).Select(_database.Copy))
                .ToList();
        }

        public IBusinessObject InsertProperty(IBusinessObject property)
        {
            // The dynamic cast binds Store to the property's runtime class, so T becomes that
            // concrete setting class and its own table is used.
            return Store((dynamic)property);
        }

        public IBusinessObject UpdateProperty(IBusinessObject property)
        {
            // Does the same as InsertProperty. A property that is not new but whose id is not
            // found is added as a new row.
            return Store((dynamic)property);
        }

        private T Find<T>(string name) where T : class
        {
            // Reads UserId and Name through dynamic, so T must have both. The name comparison is
            // exact and case-sensitive.
            var row = _database.Table<T>().FirstOrDefault(p => ((dynamic)p).UserId == UserId && ((dynamic)p).Name == name);
            return _database.Copy(row);
        }

        /// <summary>Writes the setting over the stored one of the same id, or adds it under a new id.</summary>
        private T Store<T>(T property) where T : class, IBusinessObject
        {
            var table = _database.Table<T>();
            var copy = _database.Copy(property);
            // A new setting skips the search and gets index -1. A non-new one whose id is missing
            // also ends up at -1 and is added.
            var index = property.IsNew ? -1 : table.ToList().FindIndex(p => p.Id == property.Id);
            if (index < 0)
            {
                ((dynamic)copy).Id = _database.NextId<T>();
                table.Add(copy);
            }
            else
            {
                // Replaces the row by position, so this relies on the ToList snapshot having the
                // same order as the table.
                table[index] = copy;
            }
            _database.Save();
            return _database.Copy(copy);
        }
    }
}
