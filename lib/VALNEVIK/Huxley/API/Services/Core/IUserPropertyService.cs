using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>Named settings kept per user in the company file.</summary>
    public interface IUserPropertyService : IServiceBase
    {
        IBusinessObject GetPropertyByName(string name);
        IUserPropertyString GetNewUserPropertyString(string name, int userId, string value);
        IUserPropertyInt GetNewUserPropertyInt(string name, int userId, int value);
        IUserPropertyBool GetNewUserPropertyBool(string name, int userId, bool value);
        System.Collections.Generic.IEnumerable<IUserProperty> GetAllProperties(int userId);
        /// <summary>Stores the setting and answers it as stored.</summary>
        IBusinessObject InsertProperty(IBusinessObject property);
        IBusinessObject UpdateProperty(IBusinessObject property);
    }
}
