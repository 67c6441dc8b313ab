/*
 * Declares a screen context for entering several activity slips, loaded for a card over a date
 * range.
 */
using System;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IMultipleActivitySlipContext : IUIContext, IUIContainerProcessContext
    {
        IMultipleActivitySlipContainer GetContainerObject();
        /// <summary>
        /// The container is loaded for one card between dateFrom and dateTo.
        /// </summary>
        IMultipleActivitySlipContainer GetContainerObject(int cardId, DateTime dateFrom, DateTime dateTo);
    }
}
