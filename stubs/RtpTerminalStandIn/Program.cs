// Stand-in for the RTP payment terminal (a device): console start of TerminalStandIn.
using System;
using System.Threading;

namespace RtpTerminalStandIn
{
    class Program
    {
        /// <summary>
        /// Arguments: port (default 5000) and serial number (default SN0001). Each line typed is
        /// handed to TerminalStandIn.Handle; at the end of the input it keeps serving.
        /// </summary>
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
            string serialNumber = args.Length > 1 ? args[1] : "SN0001";
            TerminalStandIn standIn = new TerminalStandIn(port, serialNumber);
            Console.WriteLine("Terminal stand-in " + serialNumber + " listening on 127.0.0.1:" + standIn.Port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    standIn.Handle(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
