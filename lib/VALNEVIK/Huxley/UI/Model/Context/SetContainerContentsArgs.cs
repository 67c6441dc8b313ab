/*
 * Event argument the screen fills: listeners set the container's contents and add validation
 * results, which the raiser reads afterwards.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class SetContainerContentsArgs : IUISetContainerContextsArgs
    {
        public SetContainerContentsArgs(IObjectContainer container)
        {
            Container = container;
        }

        public IObjectContainer Container { get; }

        /// <summary>
        /// Starts empty for each instance.
        /// </summary>
        public List<IUIValidationResult> ValidationResults { get; } = new List<IUIValidationResult>();
    }
}
