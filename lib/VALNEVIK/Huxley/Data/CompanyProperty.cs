/*
 * Holds one named boolean company setting. An Id of zero marks it as new.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CompanyProperty : ICompanyPropertyBool
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public bool Value { get; set; }
    }
}
