/*
 * Two shorthand bases for business-object controllers. The two-argument form fixes the service
 * type to IServiceBase and supplies no service. The three-argument form passes the business object
 * type for both object type arguments and UIModelList<TUIEnt, TPubBusObj> as the list type.
 */
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public abstract class BaseControllerBusinessObject<TPubBusObj, TUIEnt> : BaseControllerBusinessObject<IServiceBase, TPubBusObj, TUIEnt>
        where TPubBusObj : class
        where TUIEnt : class, IUIObject<TPubBusObj>
    {
        protected override IServiceBase ObjectService
        {
            get { return null; }
        }
    }

    public abstract class BaseControllerBusinessObject<TServ, TPubBusObj, TUIEnt> : BaseControllerBusinessObject<TServ, TPubBusObj, TPubBusObj, UIModelList<TUIEnt, TPubBusObj>, TUIEnt>
        where TServ : class, IServiceBase
        where TPubBusObj : class
        where TUIEnt : class, IUIObject<TPubBusObj>
    {
    }
}
