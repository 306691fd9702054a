/*
 * Hosts the request channel to the elevated process. One named pipe server per message family is
 * created and put to serving, and only then is the process started so it can connect as their
 * client. SendMessageAsync picks the pipe from the request type's namespace, waits for the client,
 * registers a completion under the correlation id and writes the request. ServeAsync reads
 * response frames and completes the matching waiter. The two share each pipe's Pending map, and a
 * pipe that closes fails every request still waiting on it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Serves the eight pipes that the elevated process connects to as a client, then starts that
    /// process. Each request goes over the pipe of its message family (the namespace below
    /// Host.Messaging) and is answered by the response with the same correlation id.
    /// </summary>
    public sealed class SystemInterfaceManager : ISystemInterfaceManager, IConnection, IDisposable
    {
        /// <summary>
        /// Message family → pipe name; the elevated process connects to the same names.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> PipeNames = new Dictionary<string, string>
        {
            ["Registry"] = "HP.SecurityDashboard.SystemInterfaces.Registry",
            ["Uefi"] = "HP.SecurityDashboard.SystemInterfaces.Uefi",
            ["Wmi.HP"] = "HP.SecurityDashboard.SystemInterfaces.Wmi.HP",
            ["Tpm"] = "HP.SecurityDashboard.SystemInterfaces.Tpm",
            ["TaskScheduler"] = "HP.SecurityDashboard.SystemInterfaces.TaskScheduler",
            ["Wmi"] = "HP.SecurityDashboard.SystemInterfaces.Wmi",
            ["ModuleApi"] = "HP.SecurityDashboard.ModuleApi.StartCmd",
            ["LogCollection"] = "HP.SecurityDashboard.LogCollection",
        };

        /// <summary>
        /// A send pauses at most ten times waiting for the client before it throws.
        /// </summary>
        private const int MaxConnectionWaits = 10;

        private readonly IHostLogger _hostLogger;
        private readonly Dictionary<string, ServedPipe> _pipes;

        public SystemInterfaceManager(IHostLogger hostLogger, IProcessManager processManager)
        {
            _hostLogger = hostLogger;
            // One server per family name, each limited to a single instance, so only one client
            // can connect to each name.
            _pipes = PipeNames.ToDictionary(x => x.Key, x => new ServedPipe(x.Value));

            foreach (var pipe in _pipes.Values)
            {
                // Serving is not awaited. ServeAsync logs pipe failures itself and fails the
                // pending requests when it ends.
                _ = ServeAsync(pipe);
            }

            try
            {
                // The pipes already listen when the process starts, so its connections can be
                // accepted. A start failure is only logged, and sends then throw once their
                // connection waits run out.
                processManager.Start();
            }
            catch (Exception e)
            {
                _hostLogger.Warning(e, "Unable to start the elevated process");
            }
        }

        /// <summary>
        /// True only while all eight pipes are connected.
        /// </summary>
        public bool IsConnected() => _pipes.Values.All(x => x.Server.IsConnected);

        public async Task<TResponse> SendMessageAsync<TRequest, TResponse>(TRequest request)
            where TRequest : ICorrelatedMessage
            where TResponse : ICorrelatedMessage
        {
            // The family is the request namespace with the ICorrelatedMessage namespace and a dot
            // removed. A request in that namespace plus .Wmi.HP maps to Wmi.HP, while one directly
            // in it keeps its full name, finds no pipe and throws.
            var family = typeof(TRequest).Namespace?.Replace(typeof(ICorrelatedMessage).Namespace + ".", string.Empty);
            if (family is null || !_pipes.TryGetValue(family, out var pipe))
            {
                throw new ArgumentException($"No pipe carries {typeof(TRequest).Name}", nameof(request));
            }

            // The elevated process may still be starting: wait for it with growing pauses.
            var retry = new RetryAttempts(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(1));
            // The check comes before each pause, so an already connected pipe costs no wait.
            for (var wait = 0; !pipe.Server.IsConnected; wait++)
            {
                if (wait == MaxConnectionWaits)
                {
                    throw new IOException($"The elevated process is not connected to {pipe.Name}");
                }

                await retry.Wait().ConfigureAwait(false);
            }

            var correlationId = request.Metadata.CorrelationId;
            var answer = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The completion is registered before the write so that a quick response finds it.
            // RunContinuationsAsynchronously keeps the caller's continuation off the reading loop.
            pipe.Pending[correlationId] = answer;

            // The semaphore keeps concurrent sends from interleaving their bytes on the same
            // byte-mode pipe.
            await pipe.WriteLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await MessageWire.WriteAsync(pipe.Server, request).ConfigureAwait(false);
            }
            catch
            {
                // A failed write drops its entry so nothing stays registered for a response that
                // was never requested.
                pipe.Pending.TryRemove(correlationId, out _);
                throw;
            }
            finally
            {
                pipe.WriteLock.Release();
            }

            // The raw frame is deserialized into TResponse here. The wait has no timeout and ends
            // only with a response or with the pipe closing.
            return (TResponse)MessageWire.Deserialize(await answer.Task.ConfigureAwait(false), typeof(TResponse));
        }

        public void Dispose()
        {
            foreach (var pipe in _pipes.Values)
            {
                pipe.Server.Dispose();
            }
        }

        /// <summary>
        /// Waits for the client, then hands each response to the request waiting for its
        /// correlation id until the pipe closes.
        /// </summary>
        private async Task ServeAsync(ServedPipe pipe)
        {
            try
            {
                await pipe.Server.WaitForConnectionAsync().ConfigureAwait(false);
                _hostLogger.Debug("Elevated process connected to {PipeName}", pipe.Name);

                // A null frame ends the loop like a normal close. Metadata is read only to find
                // the correlation id, and the whole frame is handed on.
                while (await MessageWire.ReadAsync(pipe.Server).ConfigureAwait(false) is { } frame)
                {
                    var metadata = MessageWire.ReadMetadata(frame);
                    // TryRemove delivers each response once. An unknown or repeated correlation id
                    // is only logged.
                    if (pipe.Pending.TryRemove(metadata.CorrelationId, out var answer))
                    {
                        answer.SetResult(frame);
                    }
                    else
                    {
                        _hostLogger.Warning("Unexpected response {@Metadata} on {PipeName}", metadata, pipe.Name);
                    }
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or InvalidDataException or System.Text.Json.JsonException)
            {
                _hostLogger.Debug(e, "Pipe {PipeName} failed", pipe.Name);
            }

            _hostLogger.Debug("Pipe {PipeName} closed", pipe.Name);
            // The server does not listen again after this, so later sends on this pipe run out of
            // waits and throw. TryRemove stops this loop and a failed send from both completing
            // the same entry.
            foreach (var correlationId in pipe.Pending.Keys)
            {
                if (pipe.Pending.TryRemove(correlationId, out var answer))
                {
                    answer.TrySetException(new IOException($"The elevated process closed {pipe.Name}"));
                }
            }
        }

        private sealed class ServedPipe
        {
            public ServedPipe(string name)
            {
                Name = name;
                // Byte transmission mode with asynchronous I/O. Framing is left to MessageWire.
                Server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            }

            public string Name { get; }

            public NamedPipeServerStream Server { get; }

            public SemaphoreSlim WriteLock { get; } = new(1, 1);

            /// <summary>
            /// Maps each correlation id to the completion waiting for its raw response frame, and
            /// is filled by SendMessageAsync and emptied by ServeAsync.
            /// </summary>
            public ConcurrentDictionary<Guid, TaskCompletionSource<byte[]>> Pending { get; } = new();
        }
    }
}
