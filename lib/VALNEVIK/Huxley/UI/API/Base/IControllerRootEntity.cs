/*
 * Empty marker interfaces; the generic one places root-entity controllers under entity
 * controllers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IControllerRootEntity
    {
    }

    public interface IControllerRootEntity<TUIEntList, TUIEnt> : IControllerEntity<TUIEntList, TUIEnt>
    {
    }
}
