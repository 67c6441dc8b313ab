/*
 * Read-only wrapper over a database description that exposes only its name, read from the wrapped
 * object on each access.
 */
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    public class UIHuxleyDatabaseInformation : UIObject<IHuxleyDatabaseInformation>
    {
        public UIHuxleyDatabaseInformation() { }

        public UIHuxleyDatabaseInformation(IHuxleyDatabaseInformation database) : base(database) { }

        public string Name => BusinessObject.Name;
    }
}
