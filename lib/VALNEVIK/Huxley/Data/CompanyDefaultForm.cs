using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class CompanyDefaultForm
    {
        public CompanyDefaultFormType FormType { get; set; }
        public string FormName { get; set; }
    }
}
