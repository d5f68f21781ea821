using System.Linq;
using DalvoVex;
using DalvoVex.Bootstrapper;
using Xunit;

namespace DalvoVex.Tests
{
    /// <summary>Loading firmware through the stand-in meter's bootloader, joined as the program joins it.</summary>
    public class BootstrapperTests
    {
        /// <summary>
        /// Both 32-bit keys go out low byte first after 21, as the first recorded request shows.
        /// The flash size of 0x8000 bounds the addresses the Bootstrapper will send. The short read
        /// timeout makes unanswered reads end quickly.
        /// </summary>
        static Bootstrapper.Bootstrapper Uruchom(LicznikNaPorcie licznik, bool opto, out FaunProtokol faun)
        {
            faun = FaunProtokolOdczytTests.Polacz(licznik);
            Assert.Equal(0, faun.uruchomienieTrybuBootowaniaUC(0x11223344, 0x55667788, 20000));
            var boot = new Bootstrapper.Bootstrapper(faun.PortCom, opto) { RozmiarPamieciFlash = 0x8000 };
            faun.PortCom.ReadTimeout = 300;
            return boot;
        }

        [Fact]
        public void ZapisIOdczytPamieciZaladujPCIZakoncz()
        {
            using var licznik = new LicznikNaPorcie("21 = 00\n55 = 00 80 14 FF 7F\n");
            var boot = Uruchom(licznik, false, out var faun);
            byte[] program = { 0x12, 0x34, 0x4D, 0x16, 0x80, 0x90 };
            // The write frame's length field 0A is 10: the four address bytes of 0x1000 plus the
            // six program bytes.
            Assert.True(boot.ZapisPamieci(0x1000, program, false).Wartosc);
            var odczyt = boot.OdczytPamieci(0x0FFF, 8, false);
            Assert.True(odczyt.Wartosc, odczyt.Opis);
            // Bytes around the written block read back as 0xFF. A read of 8 bytes from 0x0FFF
            // therefore gives FF, the six program bytes, then FF.
            Assert.Equal(new byte[] { 0xFF }.Concat(program).Concat(new byte[] { 0xFF }), odczyt.Dane);
            Assert.True(boot.ZaladujPC(0x1000, false).Wartosc);
            Assert.True(boot.Zakoncz(false).Wartosc);
            // The meter's reply to a clock request is still on the line: its data hold a start
            // byte and a length that the bytes after it do not have.
            faun.PortCom.Write(new byte[] { 0x4D, 0x02, 0x01, 0x2D, 0x55, 0xAC, 0x16 }, 0, 7);
            // The read must fail rather than take the stray bytes as its reply.
            Assert.False(boot.OdczytPamieci(0x1000, 2, false).Wartosc);
            boot.ZamknijPolaczenie();
            var z = licznik.Zapytania;
            Assert.Equal("21 44 33 22 11 88 77 66 55", z[0]);
            Assert.StartsWith("80 12 0A 00 00 10 00 00 12 34 4D 16 80 90 ", z[1]);
            Assert.StartsWith("80 14 06 00 FF 0F 00 00 08 00 ", z[2]);
            Assert.StartsWith("80 1A 04 00 00 10 00 00 ", z[3]);
            Assert.StartsWith("80 32 00 00 ", z[4]);
            Assert.Equal("55", z[5]);
        }

        [Fact]
        public void AdresPozaPamieciaNieJestWysylany()
        {
            using var licznik = new LicznikNaPorcie("21 = 00\n");
            var boot = Uruchom(licznik, false, out _);
            // Each address lies past RozmiarPamieciFlash, so all three calls fail before anything
            // is written to the port. Only the boot-mode request is recorded.
            Assert.False(boot.ZapisPamieci(0x8001, new byte[] { 1 }, false).Wartosc);
            Assert.False(boot.OdczytPamieci(0x8001, 1, false).Wartosc);
            Assert.False(boot.ZaladujPC(0x8001, false).Wartosc);
            Assert.Single(licznik.Zapytania);
        }

        [Fact]
        public void ZlaczeOptyczneJestBudzonePrzedRamka()
        {
            using var licznik = new LicznikNaPorcie("21 = 00\n");
            var boot = Uruchom(licznik, true, out _);
            var czas = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(boot.ZapisPamieci(0x10, new byte[] { 7 }, false).Wartosc);
            // The wake-up burst and the 2.1 s the head is given to wake.
            Assert.True(czas.ElapsedMilliseconds > 2000);
            boot.ZamknijPolaczenie();
            // The recorded request starts with the write header itself, so the wake-up burst is
            // not part of it.
            Assert.StartsWith("80 12 05 00 10 00 00 00 07 ", licznik.Zapytania[1]);
        }
    }
}
