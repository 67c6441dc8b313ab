using System;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Builds the service request for an import based on the specified import settings from the user.
    /// </summary>
    public class ImportRequestGenerator : IImportRequestGenerator
    {
        private readonly IImportFileLoader _fileLoader;

        private readonly ImportTypeMapper _typeMapper;

        /// <summary>
        ///  Initialise a new instance of <see cref="ImportRequestGenerator"/>.
        /// </summary>
        /// <param name="fileLoader">File loader to use for loading the import file.  The import file is loaded ahead of time to allow
        /// for testing of the import file prior to the actual service being called.</param>
        /// <param name="importTypeMapper">Mapper to convert the UI mapping types to an import type.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="fileLoader"/> or <paramref name="importTypeMapper"/> is null.
        /// </exception>
        public ImportRequestGenerator(IImportFileLoader fileLoader, ImportTypeMapper importTypeMapper)
        {
            if (fileLoader == null)
            {
                throw new ArgumentNullException("fileLoader");
            }

            if (importTypeMapper == null)
            {
                throw new ArgumentNullException("importTypeMapper");
            }

            _fileLoader = fileLoader;
            _typeMapper = importTypeMapper;
        }

        /// <summary>
        /// Creates an import request based on the UI settings.
        /// </summary>
        /// <param name="uiSettings">The user specified import configuration.</param>
        /// <returns>An import request to initiate a request with <see cref="IFileImportService"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="uiSettings"/> is null.</exception>
        public ImportFileRequest CreateRequest(IImportExportSettings uiSettings)
        {
            if (uiSettings == null)
            {
                throw new ArgumentNullException("uiSettings");
            }

            // The load starts first so the file is read while the rest of the request is built.
            var fileContentTask = _fileLoader.GetFileContentsAsync(uiSettings.ImportFileName);
            var request = new ImportFileRequest();
            ImportSettings settings = new ImportSettings();

            request.Settings = settings;
            request.Delimiter = MapDelimiter(uiSettings.ImportExportFormat);
            request.ContainsHeader = uiSettings.ImportExportFirstLine == ImportExportFirstLine.HeaderLine;

            settings.ImportType = _typeMapper.MapImportType(uiSettings.ImportExportType, uiSettings.ImportExportSubType);
            settings.DuplicateMode = uiSettings.ImportDuplicateCheckMode;
            settings.IdentifyBy = uiSettings.ImportIdentifyBy;
            
            // Mappings keep the UI order, one service mapping per UI mapping; an empty list gives
            // an empty array.
            var mappings = new ImportMapping[uiSettings.ImportMappings.Count];

            settings.Mappings = mappings;
            for (int i = 0; i < mappings.Length; i++)
            {
                var uiMapping = new ImportMapping();
                ImportPropertyMapping mapping = uiSettings.ImportMappings[i];

                uiMapping.ColumnIndex = mapping.ColumnIndex;
                uiMapping.HeaderName = mapping.Header;
                uiMapping.PropertyName = mapping.Property;

                mappings[i] = uiMapping;
            }

            // We need to block synchronously in order to not break the API as it currently stands.
            // This is one of the downsides of the dual model where the existing model works in a synchronous blocking method while the new one doesn't.
            // We can put a timeout to make sure we don't get into an infinite loop.
            fileContentTask.Wait(TimeSpan.FromSeconds(30));

            // If the 30 second wait ends first, reading Result blocks again until the read
            // finishes; a read error is thrown here wrapped in an AggregateException.
            request.FileContents = fileContentTask.Result;

            return request;
        }

        /// <summary>
        /// Only comma and tab are accepted; any other format throws before the file contents are
        /// awaited.
        /// </summary>
        private static ImportDelimiter MapDelimiter(ImportExportFormat format)
        {
            switch (format)
            {
                case ImportExportFormat.Comma:
                    return ImportDelimiter.Comma;

                case ImportExportFormat.Tab:
                    return ImportDelimiter.Tab;

                default:
                    throw new ArgumentException(
                        "Unexpected import file format, expected tab or comma delimited.", 
                        "format");
            }
        }
    }
}
