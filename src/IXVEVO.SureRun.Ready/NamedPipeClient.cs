/*
 * Start connects synchronously and hands the stream and a fresh cancellation token to a background
 * reader task. Stop cancels that token and disposes the stream, which ends the reader. The two
 * fields are set and cleared together. The reader raises DisconnectedEvent only when the pipe
 * closes or fails without Stop having been called.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.SureRun.Ready.Logging;

namespace IXVEVO.SureRun.Ready
{
    /// <summary>
    /// Message-mode client of the service's pipe. Each write is one message and each inbound
    /// message is delivered whole, as UTF-8 text, through MessageReceived. Start only connects; a
    /// service that cannot be reached leaves the client disconnected, and SendMessage then returns
    /// null so the controller can fall back.
    /// </summary>
    internal class NamedPipeClient
    {
        /// <summary>
        /// Milliseconds. If no server appears in time, Connect throws, and the catch below logs it.
        /// </summary>
        private const int ConnectTimeout = 2000;

        private NamedPipeClientStream? _stream;
        private CancellationTokenSource? _readCancel;

        public NamedPipeClient(string pipeName)
        {
            Name = pipeName;
        }

        public event Action<string>? MessageReceived;

        public event Action? DisconnectedEvent;

        public string Name { get; }

        public bool IsConnected => _stream?.IsConnected ?? false;

        public void Start()
        {
            // A live connection is kept. Otherwise Stop first cancels the reader of a dead stream
            // and disposes that stream.
            if (IsConnected) return;
            Stop();

            var stream = new NamedPipeClientStream(".", Name, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                stream.Connect(ConnectTimeout);
                // ReadMode can only be set after connecting. Message mode is what makes
                // IsMessageComplete meaningful in the reader.
                stream.ReadMode = PipeTransmissionMode.Message;
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, $"Could not connect to pipe {Name}");
                stream.Dispose();
                return;
            }

            _stream = stream;
            _readCancel = new CancellationTokenSource();
            // The token is captured here so the reader checks its own token even after Stop clears
            // _readCancel or a later Start replaces it.
            var token = _readCancel.Token;
            Task.Run(() => ReadMessages(stream, token));
        }

        public void Stop()
        {
            _readCancel?.Cancel();
            _readCancel = null;
            _stream?.Dispose();
            _stream = null;
        }

        public Task<bool>? SendMessage(string message)
        {
            // The local copy keeps a concurrent Stop from nulling the field between the check and
            // the write.
            var stream = _stream;
            if (stream == null || !stream.IsConnected) return null;
            // Null means not connected; a task yielding false means the write itself failed.
            return Write(stream, Encoding.UTF8.GetBytes(message));
        }

        private static async Task<bool> Write(NamedPipeClientStream stream, byte[] bytes)
        {
            try
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
                await stream.FlushAsync();
                return true;
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "Pipe write failed");
                return false;
            }
        }

        private async Task ReadMessages(NamedPipeClientStream stream, CancellationToken token)
        {
            var buffer = new byte[4096];
            var message = new MemoryStream();
            try
            {
                int read;
                // ReadAsync returns 0 when the server closes the pipe, which ends the loop.
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    message.Write(buffer, 0, read);
                    // A message larger than the buffer arrives in parts. For example, a 10000-byte
                    // message is read as 4096, 4096 and 1808 bytes and is decoded only after the
                    // third read.
                    if (!stream.IsMessageComplete) continue;

                    // GetBuffer can be longer than the data, so only Length bytes are decoded.
                    // SetLength(0) then reuses the stream for the next message.
                    var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int) message.Length);
                    message.SetLength(0);
                    try
                    {
                        MessageReceived?.Invoke(text);
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged so that one failing handler does not end the read
                        // loop.
                        HpLogger.Log.Exception(ex, "Message handler failed for " + text);
                    }
                }
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                HpLogger.Log.Exception(ex, $"Reading pipe {Name} failed");
            }
            catch (Exception)
            {
                // Stop was called.
            }

            // A cancelled token means Stop was called, so no disconnect is reported.
            if (!token.IsCancellationRequested) DisconnectedEvent?.Invoke();
        }
    }
}
