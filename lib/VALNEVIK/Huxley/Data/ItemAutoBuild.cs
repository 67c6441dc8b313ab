/*
 * Holds how many units an auto-build produces and the component items it consumes. The component
 * list starts empty.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemAutoBuild : IItemAutoBuild
    {
        public double QuantityBuilt { get; set; }
        public IList<IItemAutoBuildComponent> Components { get; set; } = new List<IItemAutoBuildComponent>();
    }
}
