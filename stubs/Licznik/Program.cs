// Stand-in for the heat meter and its bootloader, which these machines lack. Not the device: a plain
// program that reads request frames on standard input and writes reply frames on standard output
// (socat joins it to a pseudo-terminal that the library opens as its serial port).
// Meter frames are taken apart and built for real (stuffing, CRC8, VMPC cipher, HASP block), with
// the library's own CRC.cs and apVmpc.cs. The answers come from a memory file, one line per answer:
//   <command and parameters in hex> = <status and data in hex>      # comment
// The line whose request bytes are the longest prefix of the received command and parameters wins;
// with none the meter answers status 0x05 (no data). Each request taken apart is appended in hex to
// the log file beside the memory file (<memory file>.log). Bootloader frames (0x80) write to and read
// from a flash image that starts erased (0xFF).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalvoVex;

class Licznik
{
    static string plikPamieci, plikLogu;
    static Stream wejscie, wyjscie;
    static readonly Dictionary<uint, byte> flash = new Dictionary<uint, byte>();
    static readonly Random los = new Random();

    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Licznik <memory file>");
            return 2;
        }
        plikPamieci = args[0];
        plikLogu = plikPamieci + ".log";
        wejscie = Console.OpenStandardInput();
        wyjscie = Console.OpenStandardOutput();
        int b;
        while ((b = wejscie.ReadByte()) >= 0)
        {
            // Bytes outside frames (the optical wake-up's 0x55 runs, line noise) are skipped.
            if (b == 0x4D)
                RamkaLicznika();
            else if (b == 0x80)
                RamkaBootloadera();
        }
        return 0;
    }

    static int Czytaj()
    {
        int b = wejscie.ReadByte();
        if (b < 0)
            throw new EndOfStreamException();
        return b;
    }

    static void RamkaLicznika()
    {
        // Up to the end byte 0x16, undoing the stuffing (0x6E then the complement).
        var r = new List<byte>();
        int b;
        while ((b = Czytaj()) != 0x16)
            r.Add((byte)(b == 0x6E ? ~Czytaj() : b));
        if (r.Count < 4)
            return;
        byte info = r[0];
        int tryb = (info >> 4) & 3;
        int dlAdresu = tryb == 0 ? 0 : tryb == 1 ? 1 : 4;
        int dlDlugosci = (info & 0x04) != 0 ? 2 : 1;
        int p = 1 + dlAdresu + dlDlugosci;
        if (r.Count < p + 2)
            return;
        int dlugosc = r[1 + dlAdresu] + (dlDlugosci == 2 ? r[2 + dlAdresu] << 8 : 0);
        byte[] bufor = r.ToArray();
        // A frame whose header or data CRC is wrong gets no answer.
        if (bufor[p] != CRC.crc8(bufor, 0, p) || bufor.Length != p + 1 + dlugosc + 1
            || bufor[p + 1 + dlugosc] != CRC.crc8(bufor, p + 1, dlugosc))
            return;
        byte[] adres = r.GetRange(1, dlAdresu).ToArray();
        byte[] dane = r.GetRange(p + 1, dlugosc).ToArray();
        bool szyfrowanie = (info & 0x40) != 0;
        if (szyfrowanie)
            dane = Szyfruj(dane.Take(2).ToArray(), dane.Skip(2).ToArray());
        if ((info & 0x80) != 0)
            dane = dane.Skip(48).ToArray();
        if (dane.Length == 0)
            return;
        File.AppendAllText(plikLogu, Hex(dane) + Environment.NewLine);

        var odp = new List<byte> { dane[0] };
        odp.AddRange(Odpowiedz(dane));
        if (szyfrowanie)
        {
            byte[] iv = { (byte)los.Next(256), (byte)los.Next(256) };
            odp = iv.Concat(Szyfruj(iv, odp.ToArray())).ToList();
        }

        var ramka = new List<byte>();
        ramka.Add((byte)(0x01 | (odp.Count < 256 ? 0x02 : 0x04) | tryb << 4 | (szyfrowanie ? 0x40 : 0)));
        ramka.AddRange(adres);
        ramka.Add((byte)odp.Count);
        if (odp.Count >= 256)
            ramka.Add((byte)(odp.Count >> 8));
        ramka.Add(CRC.crc8(ramka.ToArray(), 0, ramka.Count));
        ramka.AddRange(odp);
        ramka.Add(CRC.crc8(odp.ToArray(), 0, odp.Count));

        var wyslij = new List<byte> { 0x4D };
        foreach (byte x in ramka)
        {
            if (x == 0x4D || x == 0x16 || x == 0x6E)
            {
                wyslij.Add(0x6E);
                wyslij.Add((byte)~x);
            }
            else
                wyslij.Add(x);
        }
        wyslij.Add(0x16);
        Wyslij(wyslij.ToArray());
    }

    /// <summary>The VMPC cipher of the meter: key of 16 zero bytes, IV = IV0 IV1 then 199-3*i.</summary>
    static byte[] Szyfruj(byte[] iv2, byte[] dane)
    {
        byte[] iv = new byte[16];
        iv[0] = iv2[0];
        iv[1] = iv2[1];
        for (int i = 2; i < 16; i++)
            iv[i] = (byte)(199 - i * 3);
        var vmpc = new apVmpc();
        vmpc.setupKSA(new byte[16], iv);
        byte[] wynik = new byte[dane.Length];
        vmpc.crypt(dane, ref wynik, (short)dane.Length);
        return wynik;
    }

    /// <summary>Status and data: the memory file's line whose request is the longest prefix.</summary>
    static byte[] Odpowiedz(byte[] pytanie)
    {
        byte[] najlepsza = { 0x05 };
        int najdluzsza = -1;
        foreach (string wiersz in File.ReadAllLines(plikPamieci))
        {
            string w = wiersz.Split('#')[0];
            int rowna = w.IndexOf('=');
            if (rowna < 0)
                continue;
            byte[] klucz = ZHex(w.Substring(0, rowna));
            if (klucz.Length > najdluzsza && klucz.Length <= pytanie.Length
                && klucz.SequenceEqual(pytanie.Take(klucz.Length)))
            {
                najdluzsza = klucz.Length;
                najlepsza = ZHex(w.Substring(rowna + 1));
            }
        }
        return najlepsza;
    }

    static void RamkaBootloadera()
    {
        var r = new List<byte> { 0x80 };
        for (int i = 0; i < 3; i++)
            r.Add((byte)Czytaj());
        int dlugosc = r[2] + (r[3] << 8);
        for (int i = 0; i < dlugosc + 2; i++)
            r.Add((byte)Czytaj());
        int crc = r[dlugosc + 4] + (r[dlugosc + 5] << 8);
        File.AppendAllText(plikLogu, Hex(r.ToArray()) + Environment.NewLine);
        if (crc != CRC.crc16(r, 0, dlugosc + 4))
        {
            Wyslij(new byte[] { 0xA0 });
            return;
        }
        uint adres = dlugosc >= 4 ? BitConverter.ToUInt32(r.ToArray(), 4) : 0;
        switch (r[1])
        {
            case 0x12: // write memory: address, data
                for (int i = 8; i < dlugosc + 4; i++)
                    flash[adres + (uint)(i - 8)] = r[i];
                Wyslij(new byte[] { 0x90 });
                break;
            case 0x14: // read memory: address, count
                int ile = r[8] + (r[9] << 8);
                var odp = new List<byte> { 0x80, 0x14, (byte)ile, (byte)(ile >> 8) };
                for (uint i = 0; i < ile; i++)
                    odp.Add(flash.TryGetValue(adres + i, out byte x) ? x : (byte)0xFF);
                ushort c = CRC.crc16(odp, 0, odp.Count);
                odp.Add((byte)c);
                odp.Add((byte)(c >> 8));
                Wyslij(odp.ToArray());
                break;
            case 0x1A: // load PC
            case 0x32: // end
                Wyslij(new byte[] { 0x90 });
                break;
            default:
                Wyslij(new byte[] { 0xA0 });
                break;
        }
    }

    static void Wyslij(byte[] dane)
    {
        wyjscie.Write(dane, 0, dane.Length);
        wyjscie.Flush();
    }

    static string Hex(byte[] dane) => string.Join(" ", dane.Select(x => x.ToString("X2")));

    static byte[] ZHex(string s)
    {
        s = new string(s.Where(Uri.IsHexDigit).ToArray());
        return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray();
    }
}
