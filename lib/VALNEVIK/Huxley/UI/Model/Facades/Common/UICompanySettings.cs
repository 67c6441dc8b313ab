/*
 * Wraps the company settings for the setup assistant, passing the default customer and supplier
 * account record ids straight through to the wrapped settings and reporting each change under the
 * property's name.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>The company's settings on the setup assistant's pages: the accounts new customer and supplier cards start with.</summary>
    public class UICompanySettings : UIObject<ICompanySettings>
    {
        public UICompanySettings()
        {
        }

        public UICompanySettings(ICompanySettings settings) : base(settings)
        {
        }

        /// <summary>
        /// A record id or null; the setter stores it as given, with no check here that such an
        /// account exists.
        /// </summary>
        public int? DefaultCustomerAccountRecordId
        {
            get { return BusinessObject.DefaultCustomerAccountRecordId; }
            set
            {
                BusinessObject.DefaultCustomerAccountRecordId = value;
                OnPropertyChanged(nameof(DefaultCustomerAccountRecordId));
            }
        }

        public int? DefaultSupplierAccountRecordId
        {
            get { return BusinessObject.DefaultSupplierAccountRecordId; }
            set
            {
                BusinessObject.DefaultSupplierAccountRecordId = value;
                OnPropertyChanged(nameof(DefaultSupplierAccountRecordId));
            }
        }
    }
}
