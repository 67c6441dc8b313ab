using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemAutoBuild : IItemAutoBuild
    {
        public double QuantityBuilt { get; set; }
    }
}
