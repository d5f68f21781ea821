using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace DalvoVex.Tests
{
    /// <summary>
    /// The stand-in meter (stubs/Licznik) behind a pseudo-terminal made by socat, answering from a memory
    /// file that the test writes. Port is the name to give the library; Zapytania the requests it took.
    /// </summary>
    sealed class LicznikNaPorcie : IDisposable
    {
        public readonly string Port, Pamiec;
        readonly string katalog;
        readonly Process socat;

        public static readonly string Repozytorium = Katalog(AppContext.BaseDirectory);

        static string Katalog(string d) => Directory.Exists(Path.Combine(d, "stubs")) ? d : Katalog(Path.GetDirectoryName(d.TrimEnd('/')));

        /// <param name="pamiec">Memory file lines: request hex = reply hex.</param>
        /// <param name="port">The port's name; by default a link in a new temporary folder.</param>
        public LicznikNaPorcie(string pamiec, string port = null)
        {
            katalog = Directory.CreateTempSubdirectory("licznik").FullName;
            Pamiec = Path.Combine(katalog, "pamiec.txt");
            File.WriteAllText(Pamiec, pamiec);
            Port = Path.GetFullPath(port ?? Path.Combine(katalog, "COM"));
            File.Delete(Port);
            string licznik = Path.Combine(Repozytorium, "stubs/Licznik/bin/Debug/net10.0/Licznik");
            var psi = new ProcessStartInfo("socat", $"PTY,link={Port},raw,echo=0 \"EXEC:{licznik} {Pamiec}\"");
            psi.Environment.Remove("LD_PRELOAD");
            socat = Process.Start(psi);
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(50);
            Thread.Sleep(100);
        }

        /// <summary>Requests the meter took apart so far (command and parameters in hex).</summary>
        public string[] Zapytania => File.Exists(Pamiec + ".log") ? File.ReadAllLines(Pamiec + ".log") : new string[0];

        public void Dispose()
        {
            socat.Kill(true);
            socat.WaitForExit();
            File.Delete(Port);
            Directory.Delete(katalog, true);
        }
    }
}
