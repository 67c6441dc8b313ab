// Stands in for the client of the online migration service, which takes an uploaded older-format
// company file and makes an online company file of it. The service cannot be reached from here,
// so every migration fails as with no network and nothing is uploaded.
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Services.Migration;

namespace VALNEVIK.Huxley.LiveServices.Services.MigrationServices
{
    public class CloudMigrationCoordinator
    {
        private readonly CloudMigrationConfiguration _configuration;

        public CloudMigrationCoordinator(CloudMigrationConfiguration configuration)
        {
            _configuration = configuration;
        }

        public event EventHandler<UploadFileProgressEventArgs> FileMigrationProgress;

        public Task StartMigrationAsync(string zippedFilePath, string serialNumber, CancellationToken cancellationToken)
        {
            var failed = new TaskCompletionSource<bool>();
            failed.SetException(new EndpointNotFoundException($"The online migration service {_configuration.ServiceUrl} cannot be reached."));
            return failed.Task;
        }
    }
}
