/*
 * Account type lists come back as XML elements for a product profile, with two account types
 * picked out as numbers. Settings are checked whole or for one property name, and a database name
 * can be tested against reserved words. CreateCompanyFile takes the settings and returns a string.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService
{
    /// <summary>What the new company file assistant asks of the program: defaults, account lists, rules, and making the file.</summary>
    public interface INewCompanyFileServiceHelper : IServiceBase
    {
        INewCompanyFileSettings GetNewCompanyFileSettings();
        IEnumerable<XElement> GetAccountTypeList(IProductProfile productProfile);
        int GetBuildYourOwnAccountType(IProductProfile productProfile);
        int GetAccountantImportAccountType(IProductProfile productProfile);
        IEnumerable<VALNEVIK.Huxley.API.Entities.IAccount> GetAccountsList(INewCompanyFileSettings settings);
        bool IsDatabaseNameReservedWord(string name);
        IEnumerable<IValidationResult> Validate(INewCompanyFileSettings settings);
        IEnumerable<IValidationResult> Validate(INewCompanyFileSettings settings, string propertyName);
        string CreateCompanyFile(INewCompanyFileSettings settings);
    }
}
