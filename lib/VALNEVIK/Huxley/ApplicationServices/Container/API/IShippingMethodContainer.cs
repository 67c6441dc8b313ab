/*
 * Wraps one shipping method in an object container, readable and replaceable.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IShippingMethodContainer : IObjectContainer
    {
        IShippingMethod ShippingMethod { get; set; }
    }
}
