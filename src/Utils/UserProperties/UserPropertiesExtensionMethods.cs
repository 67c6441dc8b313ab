/*
 * Reads and writes named user properties of string and integer type through the user property
 * service, and stores a form name for each form subcategory under that subcategory's enum name.
 * The setters change the stored property when one exists, or create one for the current user
 * otherwise, and then insert or update it depending on whether it is new.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties
{
  public static class UserPropertiesExtensionMethods
  {
    public static string GetStringUserProperty(this BaseController controller, string propname)
    {
      var service = controller.Context.CreateService<IUserPropertyService>();
      // A property stored under this name with another type gives null here, the same as when no
      // property exists.
      var prop = service.GetPropertyByName(propname) as IUserPropertyString;
      if (prop != null) return prop.Value;
      return null;
    }

    public static void SetStringUserProperty(this BaseController controller, string propname, string propvalue)
    {
      var service = controller.Context.CreateService<IUserPropertyService>();
      // A direct cast, so an existing property of another type under this name throws
      // InvalidCastException.
      var prop = (IUserPropertyString)service.GetPropertyByName(propname);

      if (prop == null)
      {
        prop = service.GetNewUserPropertyString(propname, controller.Context.CurrentUser.Id, propvalue);
      }
      else
      {
        prop.Value = propvalue;
      }
      // IsNew chooses between inserting the property and updating the stored one.
      if (prop.IsNew)
        service.InsertProperty(prop);
      else
        service.UpdateProperty(prop);
    }

    public static int? GetIntUserProperty(this BaseController controller, string propname)
    {
      var service = controller.Context.CreateService<IUserPropertyService>();
      // A direct cast, so an existing property of another type under this name throws
      // InvalidCastException instead of returning null.
      var prop = (IUserPropertyInt)service.GetPropertyByName(propname);
      if (prop != null) return prop.Value;
      return null;
    }

    public static void SetIntUserProperty(this BaseController controller, string propname, int propvalue)
    {
      var service = controller.Context.CreateService<IUserPropertyService>();
      var prop = (IUserPropertyInt)service.GetPropertyByName(propname);

      if (prop == null)
      {
        prop = service.GetNewUserPropertyInt(propname, controller.Context.CurrentUser.Id, propvalue);
      }
      else
      {
        prop.Value = propvalue;
      }
      // IsNew chooses between inserting the property and updating the stored one.
      if (prop.IsNew)
        service.InsertProperty(prop);
      else
        service.UpdateProperty(prop);
    }

    public static string GetSubcatFormNameUserProperty(this BaseController controller, FormSubCategories subcat)
    {
      // The property name is the enum member's name as produced by ToString, so each subcategory
      // keeps its own stored form name.
      return controller.GetStringUserProperty(subcat.ToString());
    }

    public static void SetSubcatFormNameUserProperty(this BaseController controller, FormSubCategories subcat, string formname)
    {
      controller.SetStringUserProperty(subcat.ToString(), formname);
    }

  }
}
