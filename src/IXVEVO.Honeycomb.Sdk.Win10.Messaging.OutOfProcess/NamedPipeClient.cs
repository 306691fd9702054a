using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess
{
    /// <summary>
    /// The client end of a named pipe whose server is another process. The two ends find each other
    /// by the pipe name alone (on Windows \\.\pipe\NAME; on Linux .NET's Unix socket for NAME in the
    /// temporary directory).
    /// </summary>
    public sealed class NamedPipeClient : IDisposable
    {
        private readonly NamedPipeClientStream _stream;

        private NamedPipeClient(string pipeName, NamedPipeClientStream stream)
        {
            PipeName = pipeName;
            _stream = stream;
        }

        public string PipeName { get; }

        /// <summary>
        /// Handle of the connected pipe, used to ask the system for the server process.
        /// </summary>
        public SafePipeHandle Handle => _stream.SafePipeHandle;

        /// <summary>
        /// The connected pipe's stream: messages are read from and written to it.
        /// </summary>
        public Stream Stream => _stream;

        /// <summary>
        /// Connects through <paramref name="connect"/> and returns the client for the connected pipe.
        /// </summary>
        public static async Task<NamedPipeClient> Create(string pipeName, Func<Task<NamedPipeClientStream>> connect)
        {
            return new NamedPipeClient(pipeName, await connect().ConfigureAwait(false));
        }

        /// <summary>
        /// Opens the pipe on this machine and waits until its server accepts the connection.
        /// </summary>
        public static async Task<NamedPipeClientStream> Connect(string pipeName)
        {
            var stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                await stream.ConnectAsync().ConfigureAwait(false);
                return stream;
            }
            catch
            {
                await stream.DisposeAsync().ConfigureAwait(false);
                throw;
            }
        }

        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
