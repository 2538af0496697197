/*
 * Runs a Unix-socket IPC host with an echo behaviour and drives it from raw client sockets. The
 * host is bound through the service locator, given a root folder and a per-process service name,
 * and started after a plain file is left at its socket path. The first client sends two
 * newline-ended lines and reads back the echo. The second client disconnects with the echo unread.
 * The test then waits until OnClose has run once for each connection.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brirario.Interprocess;
using DradeLio;
using Xunit;

namespace Brirario.Tests.Framework
{
    // Messages between the IPC host and a client over a Unix socket.
    public class IpcTests
    {
        public class Echo : IPCBehaviour
        {
            /// <summary>
            /// Static and never cleared, so it collects messages from every Echo instance in the
            /// process. The lock guards the list because OnMessage and the assertion below may run
            /// on different threads.
            /// </summary>
            public static readonly List<string> Messages = new List<string>();

            public override void OnMessage(string data)
            {
                lock (Messages)
                    Messages.Add(data);
                Send(data);
            }

            /// <summary>
            /// Also static and never reset, so the count of 2 asserted below holds only if this
            /// test is the only one in the process that closes Echo connections.
            /// </summary>
            public static int Closed;

            public override void OnClose()
            {
                Interlocked.Increment(ref Closed);
            }
        }

        [Fact]
        public void HostEchoesLinesAndReplacesStaleSocket()
        {
            ServiceLocator.Flush();
            ServiceLocator.Bind<IPCHost>(BindType.Immediate);
            var host = ServiceLocator.Find<IPCHost>();
            // The trailing slash is trimmed because the socket path below is joined with "/".
            host.RootLocation = Path.GetTempPath().TrimEnd('/');
            host.ServiceName = "brirario-test-" + System.Environment.ProcessId;
            var path = host.RootLocation + "/" + host.ServiceName + ".sock";
            File.Delete(path); // an earlier run's socket under a reused process id
            // A plain file sits where the socket should be. The connects below succeed only if
            // Start replaces it with a live socket.
            File.WriteAllText(path, "stale");
            host.SetBehaviour<Echo>();
            host.Start();
            try
            {
                using (var client = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
                {
                    client.Connect(new UnixDomainSocketEndPoint(path));
                    client.Send(Encoding.ASCII.GetBytes("hello\nworld\n"));
                    var reply = new StringBuilder();
                    var buffer = new byte[64];
                    client.ReceiveTimeout = 5000;
                    // Receive may return the echo in pieces, so the reply is accumulated until it
                    // matches exactly. The 5-second timeout makes a silent host throw instead of
                    // blocking forever.
                    while (reply.ToString() != "hello\nworld\n")
                        reply.Append(Encoding.ASCII.GetString(buffer, 0, client.Receive(buffer)));
                }
                lock (Echo.Messages)
                    Assert.Equal(new[] { "hello\n", "world\n" }, Echo.Messages);

                // A client that leaves the echo unread and goes resets the connection: the host closes it, as it
                // closed the first.
                using (var client = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
                {
                    client.Connect(new UnixDomainSocketEndPoint(path));
                    client.Send(Encoding.ASCII.GetBytes("bye\n"));
                    // Polls up to 100 × 20 ms = 2 s until the echo of "bye\n" is readable, so the
                    // socket closes with data still unread.
                    for (int i = 0; i < 100 && client.Available == 0; i++)
                        Thread.Sleep(20);
                }
                // Polls for up to 2 s until the host has run OnClose for the second connection.
                for (int i = 0; i < 100 && Echo.Closed < 2; i++)
                    Thread.Sleep(20);
                Assert.Equal(2, Echo.Closed);
            }
            finally
            {
                host.Stop();
                Thread.Sleep(100);
                ServiceLocator.Flush();
            }
        }
    }
}
