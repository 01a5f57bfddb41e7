/*
 * Asks a wake manager to wake a server for the number of seconds in the first argument (default
 * 60), and returns 0 on success, else 1.
 */
using System;
using System.Net.Sockets;
using Intel.Ixterix.Networking.WakeManager;

namespace WakeServer
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                int durationInSeconds = 60;
                if (args.Length > 0)
                {
                    durationInSeconds = int.Parse(args[0]);
                }

                // A zero or negative duration skips the wake call and returns 1.
                if (durationInSeconds > 0)
                {
                    IWakeManager iWakeManager = new WakeManager();
                    iWakeManager.Initialize();

                    if (iWakeManager.WakeServer(new TimeSpan(0, 0, durationInSeconds)))
                    {
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // A non-numeric argument makes int.Parse throw, so it lands here too.
                Console.WriteLine(ex.ToString());
            }
            return 1;
        }
    }
}
