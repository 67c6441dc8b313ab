using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The form last used for one kind of form.</summary>
    public class LastUsedForm
    {
        public CompanyDefaultFormType FormType { get; set; }
        public string FormName { get; set; }
    }
}
