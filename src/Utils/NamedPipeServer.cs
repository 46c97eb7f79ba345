using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace LantaVia.Utils
{
    /// <summary>
    /// Hands the same fixed argument string to every client that connects, until stopped or
    /// replaced by a newer server of the same pipe name.
    /// </summary>
    public class NamedPipeServer
    {
        private readonly string pipeName;
        private readonly CancellationTokenSource cts;
        // The running server of each pipe name: a newer one stops it, so clients never get an
        // earlier launch's arguments.
        private static readonly ConcurrentDictionary<string, NamedPipeServer> running = new();

        public NamedPipeServer(string pipeName)
        {
            this.pipeName = pipeName;
            this.cts = new CancellationTokenSource();
            running.AddOrUpdate(pipeName, this, (_, earlier) => { earlier.StopServer(); return this; });
        }

        public async Task StartServerAsync(string arguments)
        {
            try
            {
                // A fresh pipe instance is made per client; after one client is served, the loop
                // waits for the next.
                while (!cts.Token.IsCancellationRequested)
                {
                    // Allows up to 10 concurrent server instances with this pipe name.
                    using var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 10);
                    Console.WriteLine("Named Pipe Server started, waiting for connection...");

                    // StopServer cancels this wait, which ends the loop through the
                    // OperationCanceledException handler.
                    await server.WaitForConnectionAsync(cts.Token);

                    using (var writer = new StreamWriter(server, leaveOpen: true))
                    {
                        writer.AutoFlush = true;
                        await writer.WriteLineAsync(arguments);
                    }

                    await server.FlushAsync();
                }
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("Server shutting down.");
            }
        }

        public void StopServer()
        {
            cts.Cancel();
        }
    }
}
