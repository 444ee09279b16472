/*
 * Connects a terminal pool to a terminal over TCP through the client adapter and waits for the
 * pool's Connect event, which supplies the serial number. It then looks the terminal up by that
 * number, runs a few requests on it and disconnects.
 */
using System;
using System.Net;
using System.Threading;
using Zalmetix.RTP.Native;
using Zalmetix.RTP.Native.Client;

namespace RtpClientExample
{
    /// <summary>
    /// Connects to a terminal, prints what it tells about itself and disconnects.
    /// Arguments: host (default 127.0.0.1) and port (default 5000).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 5000;

            RtpTerminalPool pool = new RtpTerminalPool();
            RtpClientAdapter adapter = new RtpClientAdapter(pool);
            string serialNumber = null;
            // Starts unset, so the later WaitOne blocks until the Connect handler calls Set or the
            // wait runs out.
            ManualResetEvent connected = new ManualResetEvent(false);
            // Events come on the adapter's receive thread: only signal the main thread here.
            pool.ConnectionEvent += (sender, terminal, type) =>
            {
                if (type == ConnectEventType.Connect)
                {
                    serialNumber = terminal.SerialNumber;
                    connected.Set();
                }
            };

            adapter.Connect(new IPEndPoint(IPAddress.Parse(host), port), 5000);
            // The pool raises Connect only once the handshake has learned the serial number, so a
            // timeout here means no serial number arrived within 10000 ms.
            if (!connected.WaitOne(10000))
            {
                Console.WriteLine("The terminal did not answer the handshake.");
                return;
            }

            // serialNumber is read only after WaitOne returned true, so it holds the value the
            // handler stored; GetTerminal returns null if no connected terminal has that serial
            // number.
            ITerminal rtp = pool.GetTerminal(serialNumber);
            Console.WriteLine("Serial:  " + rtp.SerialNumber);
            Console.WriteLine("Version: " + rtp.GetVersion());
            Console.WriteLine("Status:  " + rtp.GetStatus());
            rtp.SetDisplayMessage(Display.Customer, "Hello from the example");
            Console.WriteLine("Echo:    " + BitConverter.ToString(rtp.Echo(new byte[] { 1, 2, 3, 4 })));
            rtp.Disconnect(false);
        }
    }
}
