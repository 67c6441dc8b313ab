/*
 * Satisfies IFindTransactionsContainer with an empty class that holds no state.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class FindTransactionsContainer : IFindTransactionsContainer
    {
    }
}
