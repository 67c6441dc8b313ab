/*
 * Lets a controller save a single UI object by wrapping it in a one-element array and calling the
 * batch SaveChanges.
 */
namespace VALNEVIK.Huxley.UI.API.Base
{
    public static class ControllerBusinessObjectExtensions
    {
        /// <summary>Saves the one record.</summary>
        public static SaveResult SaveChanges(this IControllerBusinessObject controller, IUIObject entityToSave)
        {
            return controller.SaveChanges(new[] { entityToSave });
        }
    }
}
