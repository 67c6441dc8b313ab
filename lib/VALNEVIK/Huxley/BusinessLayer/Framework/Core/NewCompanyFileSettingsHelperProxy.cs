using System.Collections.Generic;
using System.Xml.Linq;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.BusinessLayer.Framework.Core
{
    /// <summary>What the online service may ask of this program while it makes an online file: the account lists.</summary>
    public class NewCompanyFileSettingsHelperProxy
    {
        public IEnumerable<XElement> GetAccountTypeList(IProductProfile productProfile)
        {
            return new VALNEVIK.Huxley.Services.Entities.NewCompanyFileServiceHelper(null).GetAccountTypeList(productProfile);
        }
    }
}
