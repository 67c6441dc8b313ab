/*
 * Parameters for resetting received items: a reference id and an untyped reference object.
 */
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class ReceiveItemsResetParameters : IReceiveItemsResetParameters
    {
        public int ReferenceId { get; set; }
        public object ReferenceObject { get; set; }
    }
}
