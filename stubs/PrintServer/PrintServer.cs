// Stand-in for a network print server whose parallel port drives the outlets (the service's
// PrintServer devices, Port "127.0.0.1:PORT"): it listens on 127.0.0.1 at the port its first
// argument names and takes each byte it is sent onto its 8 outputs, one line per byte on its
// standard output ("printserver 127.0.0.1:9100 outputs 00000100").
using System;
using System.Net;
using System.Net.Sockets;

static class PrintServer
{
    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("printserver listening on 127.0.0.1:" + port);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                int outputs;
                while ((outputs = stream.ReadByte()) >= 0)
                {
                    Console.WriteLine("printserver 127.0.0.1:{0} outputs {1}", port, Convert.ToString(outputs, 2).PadLeft(8, '0'));
                }
            }
        }
    }
}
