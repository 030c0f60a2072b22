// Stand-in for the intelligent-charging service: a named-pipe server that reads each client's ASCII message and keeps
// it. Whoever plays the app host starts it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    /// <summary>
    /// Serves one pipe until disposed.
    /// </summary>
    public sealed class IntelligentChargingService : IDisposable
    {
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        private readonly Task serving;

        public IntelligentChargingService(string pipeName)
        {
            serving = Task.Run(() => Serve(pipeName));
        }

        /// <summary>
        /// The messages received, oldest first.
        /// </summary>
        public BlockingCollection<string> Messages { get; } = new BlockingCollection<string>();

        /// <summary>
        /// Stops serving, and returns once the pipe is closed.
        /// </summary>
        public void Dispose()
        {
            stop.Cancel();
            serving.Wait();
        }

        private async Task Serve(string pipeName)
        {
            while (!stop.IsCancellationRequested)
            {
                using (var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    try
                    {
                        await pipe.WaitForConnectionAsync(stop.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }

                    var message = new MemoryStream();
                    await pipe.CopyToAsync(message);
                    Messages.Add(Encoding.ASCII.GetString(message.ToArray()));
                }
            }
        }
    }
}
