using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ZapisovaniKarty.Tests
{
    /// <summary>
    /// Runs the stand-in reader from stubs/ on Port for one test, and stops it when disposed.
    /// </summary>
    sealed class StandInReader : IDisposable
    {
        public const string Port = "/dev/ttyUSB0";

        private readonly Process process;

        public StandInReader()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));

            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "id906h_reader.py") + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
            });
            PumpUntil(() => File.Exists(Port));
        }

        public void Present(string card)
        {
            process.StandardInput.WriteLine(card);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Sends one command through an ID906H of its own and returns it after the reply.
        /// </summary>
        public static ID906H Send(char command, ulong card, byte block, byte[] data)
        {
            using (ID906H id906 = new ID906H())
            {
                id906.Open(Port);
                id906.Posli(command, card, block, data);
                PumpUntil(() => id906.OperaceDokoncena);
                return id906;
            }
        }

        /// <summary>
        /// Pumps the UI thread's messages until done holds, for at most ten seconds.
        /// </summary>
        public static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            process.WaitForExit(5000);
        }
    }
}
