/*
 * Wraps one shipping method as an IShippingMethodContainer. It is null until assigned.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ShippingMethodContainer : IShippingMethodContainer
    {
        public IShippingMethod ShippingMethod { get; set; }
    }
}
