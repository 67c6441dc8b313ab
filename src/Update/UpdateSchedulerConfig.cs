/*
 * Builds a new Autofac container on each call. It registers the update services' concrete types
 * against their interfaces, and the caller's request builder and UI callback as fixed instances,
 * then resolves an IUpdateScheduler from it.
 */
using AccountRight.UpdateServices;
using AccountRight.UpdateServices.Model;
using Autofac;
using AccountRight.UpdateServices.Model.Api;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class UpdateSchedulerConfig
    {
        public static IUpdateScheduler Resolve(IUpdateRequestBuilder requestBuilder, IUpdaterUICallback uiCallback)
        {
            var builder = new ContainerBuilder();

            // Resolving IUpdateScheduler yields an UpdateScheduler whose request builder and
            // orchestrator come from the registrations below.
            builder.RegisterType<UpdateScheduler>().As<IUpdateScheduler>();
            builder.RegisterType<UpdateOrchestrator>().As<IUpdateOrchestrator>();
            builder.RegisterType<JsonObjectConverter>().As<IJsonObjectConverter>();
            builder.RegisterType<EnvironmentWrapper>().As<IEnvironmentWrapper>();
            builder.RegisterType<ProductUpdateService>().As<IProductUpdateService>();
            builder.RegisterType<UpdateStateStore>().As<IUpdateStateStore>();
            builder.RegisterType<Clock>().As<IClock>();
            builder.RegisterType<UpdateStateService>().As<IUpdateStateService>();
            builder.RegisterType<WebClientWrapper>().As<IWebClientWrapper>();
            builder.RegisterType<FileSystemUtils>().As<IFileSystemUtils>();
            // UpdateDownloadController rejects any download manager that is not a
            // DownloadStatusManager, which matches this registration.
            builder.RegisterType<DownloadStatusManager>().As<IDownloadManager>();
            builder.RegisterType<AccountRight.UpdateServices.Security.SecurityVerifier>().As<AccountRight.UpdateServices.Security.ISecurityVerifier>();
            builder.RegisterType<ExeLauncher>().As<IExeLauncher>();
            builder.RegisterType<UpdateOrchestrator>().As<IUpdateOrchestrator>();
            builder.RegisterType<UpdateStateLocalStorage>().As<ILocalStorage<UpdateStateStoreItem>>();
            builder.RegisterType<ExceptionLogger>().As<IExceptionLogger>();
            // Registered as instances, so every resolution gets the exact objects passed in rather
            // than new ones.
            builder.RegisterInstance(uiCallback).As<IUpdaterUICallback>();
            builder.RegisterInstance(requestBuilder).As<IUpdateRequestBuilder>();

            var container = builder.Build();

            var updateScheduler = container.Resolve<IUpdateScheduler>();
            return updateScheduler;
        }
    }
}
