using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>Stock set aside for work in progress until the work is finished or cancelled.</summary>
    public class InventoryPool
    {
        public int Id { get; set; }
        public InventoryPoolType PoolType { get; set; }
        public bool IsOpen { get; set; }
    }
}
