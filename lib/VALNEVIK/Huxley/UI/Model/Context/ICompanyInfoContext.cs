/*
 * Declares the company information screen's context, which exposes an id and a proxy service flag.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The company information screen's context.</summary>
    public interface ICompanyInfoContext : IUIContext
    {
        bool ProxyServiceRequired { get; }
        Guid Id { get; }
    }
}
