// Stands in for the oscilloscope's GPIB host, which starts the PI client beside the running program
// and hands it the program messages a controller sends over the bus. This stand-in reads one program
// message per line from standard input, or with "--port N" from a loopback TCP socket (one line per
// message), and writes each response message as a line.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Zalrotor.RF.Lancer.PI;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public static class PiHost
{
    public static int Main(string[] args)
    {
        PiNativeWrapper.GpibInit();
        RemotePIClient client = new RemotePIClient();
        if (!client.Startup(false, false))
        {
            Console.Error.WriteLine("PI client did not start");
            return 1;
        }
        for (int i = 0; i < 600 && client.State != RemotePIClient.ClientState.Connected; i++)
        {
            Thread.Sleep(100);
        }
        if (client.State != RemotePIClient.ClientState.Connected)
        {
            Console.Error.WriteLine("No program to connect to on localhost");
            return 1;
        }
        PiNativeWrapper.GpibRun();
        // Ctrl-C ends the host as the end of its input does: the client closes (it leaves the
        // program's error system) before the process goes.
        Console.CancelKeyPress += delegate
        {
            client.CloseClient();
            for (int i = 0; i < 100 && client.State == RemotePIClient.ClientState.Connected; i++)
            {
                Thread.Sleep(100);
            }
        };
        if (args.Length == 2 && args[0] == "--port")
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            while (true)
            {
                using (TcpClient connection = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(connection.GetStream()))
                using (StreamWriter writer = new StreamWriter(connection.GetStream()) { AutoFlush = true })
                {
                    Serve(reader, writer);
                }
            }
        }
        Serve(Console.In, Console.Out);
        client.CloseClient();
        PiNativeWrapper.GPIBShutdown();
        return 0;
    }

    private static void Serve(TextReader reader, TextWriter writer)
    {
        string message;
        while ((message = reader.ReadLine()) != null)
        {
            string response = PiNative.Execute(message);
            if (response != null)
            {
                writer.WriteLine(response);
                writer.Flush();
            }
        }
    }
}
