using System;
using System.Collections.Generic;
using System.Threading;
using CfmShared.Environment;

namespace CfmServer
{
    /// <summary>
    /// The start of the storage server: hosts the service's locations until Enter is pressed on the
    /// console or the process gets SIGINT/SIGTERM (Ctrl+C where Mono's signal handling is absent).
    /// </summary>
    internal static class Program
    {
        private static readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

        private static void Main(string[] args)
        {
            CfmStorageServerManager manager = new CfmStorageServerManager(ECfmApplicationContext.Service);
            manager.StartHosting(CfmCultureEnvironment.GetUICulture());
            Console.WriteLine("CfmServer is hosting its locations. Press Enter (or send SIGINT/SIGTERM) to stop.");

            List<WaitHandle> signals = WatchUnixSignals();
            if (signals.Count == 0)
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopEvent.Set(); };
            }

            // ReadLine gives null when there is no console input (e.g. started with </dev/null);
            // then only a signal stops the server.
            Thread consoleThread = new Thread(() => { if (Console.ReadLine() != null) stopEvent.Set(); });
            consoleThread.IsBackground = true;
            consoleThread.Start();

            while (!stopEvent.WaitOne(250) && !signals.Exists(signal => signal.WaitOne(0)))
            {
            }

            Console.WriteLine("CfmServer is stopping.");
            manager.StopHosting();
            manager.WaitForStop();
        }

        /// <summary>
        /// Mono.Unix.UnixSignal (Mono.Posix, present under Mono only) for SIGINT and SIGTERM.
        /// </summary>
        private static List<WaitHandle> WatchUnixSignals()
        {
            List<WaitHandle> signals = new List<WaitHandle>();
            const string monoPosix = ", Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";
            Type signalType = Type.GetType("Mono.Unix.UnixSignal" + monoPosix, false);
            Type signumType = Type.GetType("Mono.Unix.Native.Signum" + monoPosix, false);
            if (signalType != null && signumType != null)
            {
                foreach (string signum in new[] { "SIGINT", "SIGTERM" })
                {
                    signals.Add((WaitHandle)Activator.CreateInstance(signalType, Enum.Parse(signumType, signum)));
                }
            }
            return signals;
        }
    }
}
