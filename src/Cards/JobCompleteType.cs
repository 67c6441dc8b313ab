/*
 * Job completion filter: Incomplete is 1, Complete is 2 and All is 3.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public enum JobCompleteType
    {
        Incomplete = 1,
        Complete = 2,
        All
    }
}
