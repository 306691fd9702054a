/*
 * Serves the elevated process's log-collection requests. Each request goes through
 * ResponseBuilder.Answer together with a response carrying the request's correlation id, and a
 * lambda fills the body. Collecting zips every file under the host logs directory into a bundle
 * named by the time, deleting removes named bundles only from the bundle directory, and clearing
 * deletes the log files themselves. Both directories are resolved once, in the constructor.
 */
using System.IO.Compression;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;

/// <summary>
/// Bundles the log files that the host and the elevated process write (the logs directory under the
/// SDK's Host root) into a zip file in the elevated process's data directory, deletes such bundles,
/// and clears the log files.
/// </summary>
public sealed class LogCollectionMessageHandler : ILogCollectionMessageHandler
{
    private readonly IHostLogger _hostLogger;
    private readonly string _bundleDirectory;
    private readonly string _logsDirectory;

    public LogCollectionMessageHandler(IHostLogger hostLogger, ISdkDirectoryResolver sdkDirectoryResolver)
    {
        _hostLogger = hostLogger;
        // Bundles are kept in a LogBundles folder of this program's data directory, resolved from
        // a different SDK root than the logs.
        _bundleDirectory = Path.Join(sdkDirectoryResolver.ResolveSdkDirectories(SdkRootDirectory.Symendpoint).ResolveDataDirectory(Program.SdkIdentifier), "LogBundles");
        _logsDirectory = sdkDirectoryResolver.ResolveSdkDirectories(SdkRootDirectory.Host).LogsDirectory;
    }

    public CollectBundleResponse HandleCollectBundleRequest(CollectBundleRequest request) =>
        ResponseBuilder.Answer<CollectBundleResponse, CollectBundleResponseBody>(
            _hostLogger, request, new CollectBundleResponse(request.Metadata.CorrelationId), body =>
            {
                Directory.CreateDirectory(_bundleDirectory);
                // The name holds the UTC time down to milliseconds; Create mode makes ZipFile.Open
                // throw if a file of that name already exists.
                var bundlePath = Path.Join(_bundleDirectory, $"Logs-{DateTime.UtcNow:yyyyMMddHHmmssfff}.zip");

                using (var bundle = ZipFile.Open(bundlePath, ZipArchiveMode.Create))
                {
                    foreach (var logFile in LogFiles())
                    {
                        // The log being written stays open, so it is read with shared access.
                        using var source = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                        // Entry names are paths relative to the logs directory, so the zip keeps
                        // the subfolder structure.
                        using var entry = bundle.CreateEntry(Path.GetRelativePath(_logsDirectory, logFile)).Open();
                        source.CopyTo(entry);
                    }
                }

                // The response lists the single bundle just created.
                body.Locations = new List<string> { bundlePath };
            });

    public DeleteBundleResponse HandleDeleteBundleRequest(DeleteBundleRequest request) =>
        ResponseBuilder.Answer<DeleteBundleResponse, BaseResponseBody>(
            _hostLogger, request, new DeleteBundleResponse(request.Metadata.CorrelationId), _ =>
            {
                foreach (var logBundle in request.Body.LogBundles)
                {
                    // Only bundles that this handler collected are deleted.
                    var bundlePath = Path.GetFullPath(logBundle);
                    // Both sides are resolved to full paths, so a name with .. segments or one
                    // inside a subfolder fails the match; the first rejected entry ends the loop,
                    // and entries before it stay deleted.
                    if (Path.GetDirectoryName(bundlePath) != Path.GetFullPath(_bundleDirectory))
                    {
                        throw new UnauthorizedAccessException($"{logBundle} is not a log bundle");
                    }

                    // File.Delete does nothing when the file is already gone, so a bundle named
                    // twice causes no error.
                    File.Delete(bundlePath);
                }
            });

    public ClearLogsResponse HandleClearLogsRequest(ClearLogsRequest request) =>
        ResponseBuilder.Answer<ClearLogsResponse, BaseResponseBody>(
            _hostLogger, request, new ClearLogsResponse(request.Metadata.CorrelationId), _ =>
            {
                foreach (var logFile in LogFiles())
                {
                    // A file still held open without delete sharing makes File.Delete throw, which
                    // ends the loop and leaves the remaining files in place.
                    File.Delete(logFile);
                }
            });

    /// <summary>
    /// Searches recursively; a missing logs directory yields no files, so collecting writes an
    /// empty zip and clearing does nothing.
    /// </summary>
    private IEnumerable<string> LogFiles() =>
        Directory.Exists(_logsDirectory)
            ? Directory.GetFiles(_logsDirectory, "*", SearchOption.AllDirectories)
            : Array.Empty<string>();
}
