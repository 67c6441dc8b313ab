using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How many of an item one build makes.</summary>
    public interface IItemAutoBuild
    {
        double QuantityBuilt { get; set; }
        /// <summary>The components one build of QuantityBuilt items takes.</summary>
        IList<IItemAutoBuildComponent> Components { get; }
    }
}
