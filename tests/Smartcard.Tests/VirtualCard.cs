using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GALBENO.SELRODEX.Smartcard.PCSC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Smartcard.Tests
{
    /// <summary>
    /// Test helper: inserts a card file into a vpcd virtual reader for the length of a test
    /// (stubs/virtual-card/vcard.py) and removes it on Dispose, each time waiting until pcscd
    /// sees the change.
    /// </summary>
    public sealed class VirtualCard : IDisposable
    {
        public const string Reader0 = "Virtual PCD 00 00";
        public const string Reader1 = "Virtual PCD 00 01";

        private readonly Process process;
        private readonly string readerName;

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Smartcard.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        /// <summary>A card file of tests/Smartcard.Tests/cards by name, or a path.</summary>
        public static string CardFile(string name)
        {
            return File.Exists(name) ? name : Path.Combine(RepoRoot, "tests", "Smartcard.Tests", "cards", name);
        }

        public VirtualCard(string cardFile, string readerName = Reader0)
        {
            this.readerName = readerName;
            int port = readerName == Reader1 ? 35964 : 35963;
            process = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" \"{1}\" --port {2}", Path.Combine(RepoRoot, "stubs", "virtual-card", "vcard.py"), CardFile(cardFile), port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            WaitFor(true);
        }

        private static readonly SCReader watcher = new SCReader();

        public static bool IsPresent(string readerName)
        {
            watcher.EstablishContext(SCardContextScope.System);
            return watcher.GetATR(readerName).Length > 0;
        }

        private void WaitFor(bool present)
        {
            for (int i = 0; i < 100 && IsPresent(readerName) != present; i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
            WaitFor(false);
        }
    }
}
