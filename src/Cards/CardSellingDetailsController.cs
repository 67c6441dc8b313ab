/*
 * Builds the option lists and defaults for a customer card's selling-details screen: localised
 * invoice layouts and payment terms, price levels, and the form subcategory that matches the
 * chosen invoice layout. Price levels are cached in _priceLevels. The cache is filled either by
 * InjectPriceLevels or by GetPriceLevelList, which loads them from a price level service the first
 * time it finds no cached value. New records get their selling defaults from company preferences
 * and settings once they are created.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Factories;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.WinForms;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using FormSubCategories = VALNEVIK.Huxley.RF.API.FormTemplates.FormSubCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CardSellingDetailsController : BaseControllerEntity<ICardService, ICard, ICustomer, Model.Facades.Cards.UICustomerList, Model.Facades.Cards.UICustomer>
    {
        /// <summary>
        /// Holds the cached price levels. It stays null until levels are injected or the service
        /// returns them, so a failed load is tried again on the next call.
        /// </summary>
        private IEnumerable<IPriceLevel> _priceLevels;

        public List<KeyValuePair<InvoiceLayoutType, string>> GetLocalisedInvoiceLayoutList()
        {
            List<KeyValuePair<InvoiceLayoutType, string>> invoiceLayoutList = new List<KeyValuePair<InvoiceLayoutType, string>>();

            // The first entry uses the value -1 cast to InvoiceLayoutType and takes its localised
            // text the same way as the named layouts.
            invoiceLayoutList.Add(new KeyValuePair<InvoiceLayoutType, string>((InvoiceLayoutType)(-1), ((InvoiceLayoutType)(-1)).GetLocalisedText(ProductProfile)));
            invoiceLayoutList.Add(new KeyValuePair<InvoiceLayoutType, string>(InvoiceLayoutType.Careful, InvoiceLayoutType.Careful.GetLocalisedText(ProductProfile)));
            invoiceLayoutList.Add(new KeyValuePair<InvoiceLayoutType, string>(InvoiceLayoutType.Item, InvoiceLayoutType.Item.GetLocalisedText(ProductProfile)));
            invoiceLayoutList.Add(new KeyValuePair<InvoiceLayoutType, string>(InvoiceLayoutType.Service, InvoiceLayoutType.Service.GetLocalisedText(ProductProfile)));

            // The Professional layout is left out for the PayrollEssentials and PayrollPlus
            // product codes, so those products get five entries instead of six.
            if (ProductCode != ProductCode.PayrollEssentials && ProductCode != ProductCode.PayrollPlus)
            {
                invoiceLayoutList.Add(new KeyValuePair<InvoiceLayoutType, string>(InvoiceLayoutType.Professional, InvoiceLayoutType.Professional.GetLocalisedText(ProductProfile)));
            }

            invoiceLayoutList.Add(new KeyValuePair<InvoiceLayoutType, string>(InvoiceLayoutType.Miscellaneous, InvoiceLayoutType.Miscellaneous.GetLocalisedText(ProductProfile)));

            return invoiceLayoutList;
        }

        public List<KeyValuePair<TermsPaymentType, string>> GetLocalisedTermsPaymentTypeList()
        {
            return new List<KeyValuePair<TermsPaymentType, string>>()
            {
                new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.None, TermsPaymentType.None.GetLocalisedText(ProductProfile)),
                new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.PreExpiryDate, TermsPaymentType.PreExpiryDate.GetLocalisedText(ProductProfile)),
                new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.PostExpiryDate, TermsPaymentType.PostExpiryDate.GetLocalisedText(ProductProfile)),
                new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.RelativeDay, TermsPaymentType.RelativeDay.GetLocalisedText(ProductProfile)),
                new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.RelativeWeek, TermsPaymentType.RelativeWeek.GetLocalisedText(ProductProfile)),
                new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.RelativeMonth, TermsPaymentType.RelativeMonth.GetLocalisedText(ProductProfile))
            };
        }

        /// <summary>
        /// Defaults are applied only when the record has selling details; otherwise the record is
        /// left unchanged.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICustomer dataRecord)
        {
            if (DataRecord.SellingDetails != null)
            {
                DataRecord.SellingDetails.TaxCodeId = CompanyPreferences.DefaultCustomerTaxStatusTaxCodeId;
                DataRecord.SellingDetails.FreightTaxCodeId = CompanyPreferences.DefaultCustomerFreightTaxCodeId;
                // The company's default sale layout is converted through its integer value, so the
                // numeric values of the two enums must line up.
                DataRecord.SellingDetails.InvoiceLayout = (InvoiceLayoutType) (int) CompanySettings.DefaultSaleLayout;
                DataRecord.SellingDetails.InvoiceDelivery = UIDocumentAction.Show;
            }
        }

        public IEnumerable<KeyValuePair<int, string>> GetPriceLevelList()
        {
            var list = new List<KeyValuePair<int, string>>();
            // int.MinValue stands for the base selling price. It is always the first entry, ahead
            // of any loaded price levels.
            list.Add(new KeyValuePair<int, string>(int.MinValue, "Base Selling Price"));

            if (_priceLevels == null)
            {
                var service = ((IServiceCreator)Context).CreateService<IPriceLevelService>(false);

                if (service != null)
                {
                    // If no service is created, the cache stays null and the list holds only the
                    // base entry.
                    _priceLevels = service.GetAllItems();
                }
            }

            if (_priceLevels != null)
            {
                // Levels are sorted by Index, not by Id. For example, levels (Id 7, Index 2, "B")
                // and (Id 9, Index 1, "A") produce [MinValue "Base Selling Price", 9 "A", 7 "B"].
                _priceLevels.OrderBy(x => x.Index).ForEach(x => list.Add(new KeyValuePair<int, string>(x.Id, x.Name)));
            }

            return list;
        }

        public FormSubCategories ResetFormTemplateType()
        {
            var formType = FormSubCategories.Undefined;

            if (DataRecord.SellingDetails != null)
            {
                // Miscellaneous, -1 and any other layout without a case here leave the result
                // Undefined. A record with no selling details also returns Undefined.
                switch (DataRecord.SellingDetails.InvoiceLayout)
                {
                    case InvoiceLayoutType.Item:
                    {
                        formType = FormSubCategories.Items;
                        break;
                    }

                    case InvoiceLayoutType.Service:
                    {
                        formType = FormSubCategories.Labour;
                        break;
                    }

                    case InvoiceLayoutType.Careful:
                    {
                        formType = FormSubCategories.Contractor;
                        break;
                    }

                    case InvoiceLayoutType.Professional:
                    {
                        formType = FormSubCategories.Professional;
                        break;
                    }
                }
            }

            return formType;
        }

        public void InjectPriceLevels(IEnumerable<IPriceLevel> priceLevels)
        {
            // This replaces any cached levels. Passing null makes the next GetPriceLevelList call
            // load the levels from the service.
            _priceLevels = priceLevels;
        }
    }
}
