/*
 * Holds one flag, PromptAssignUserRoles, which is false by default.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PostLoginContainer : IPostLoginContainer
    {
        public bool PromptAssignUserRoles { get; set; }
    }
}
