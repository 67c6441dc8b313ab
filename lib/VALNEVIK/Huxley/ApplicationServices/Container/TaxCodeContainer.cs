/*
 * Wraps one tax code as an ITaxCodeContainer. It is null until assigned.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class TaxCodeContainer : ITaxCodeContainer
    {
        public ITaxCode TaxCode { get; set; }
    }
}
