/*
 * Reads a typed parameter from an EntityInfo's parameter list by position.
 */
using VALNEVIK.Huxley.UI.API.Base;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class EntityInfoExtensions
    {
        #region Methods

        public static TParameter GetParameter<TParameter>(this EntityInfo entityInfo, int index) where TParameter : class
        {
            // Null comes back when the list is null or empty, or when the item at the index is
            // null or not a TParameter, because as yields null in those cases.
            if (entityInfo.Parameters != null && entityInfo.Parameters.Any())
            {
                var param = entityInfo.Parameters[index] as TParameter;
                if (param != null)
                {
                    return param;
                }
            }

            return default(TParameter);
        }     

        #endregion
    }
}
