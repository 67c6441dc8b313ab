/*
 * Wraps a company entity for the company information screen. Every property is a plain
 * pass-through: the getter reads the wrapped company, and the setter writes it and then reports
 * the change under the property's own name. Nothing is trimmed, formatted or checked, so what the
 * user types is stored as typed.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Company
{
    /// <summary>The company's information on the company information screen.</summary>
    public class UICompany : UIEntity<ICompany>
    {
        public UICompany()
        {
        }

        public UICompany(ICompany company) : base(company)
        {
        }

        public string CompanyName
        {
            get { return BusinessObject.CompanyName; }
            set
            {
                BusinessObject.CompanyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }

        public string SerialNumber
        {
            get { return BusinessObject.SerialNumber; }
            set
            {
                BusinessObject.SerialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        public string Address
        {
            get { return BusinessObject.Address; }
            set
            {
                BusinessObject.Address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// Stored as typed; no format or check-digit test is made on this number here.
        /// </summary>
        public string ABN
        {
            get { return BusinessObject.ABN; }
            set
            {
                BusinessObject.ABN = value;
                OnPropertyChanged(nameof(ABN));
            }
        }

        public string Phone
        {
            get { return BusinessObject.Phone; }
            set
            {
                BusinessObject.Phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }

        public string Fax
        {
            get { return BusinessObject.Fax; }
            set
            {
                BusinessObject.Fax = value;
                OnPropertyChanged(nameof(Fax));
            }
        }

        public string Email
        {
            get { return BusinessObject.Email; }
            set
            {
                BusinessObject.Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
    }
}
