// Example: reads a meter's factory data and clock, then its daily archive, and leaves the chart file
// dll/Wykres.txt in the working directory. Usage: Przyklad <port number> (opens COM<n>).
using System;
using System.IO;
using System.Collections.Generic;
using DalvoVex;

class Przyklad
{
    /// <summary>
    /// Prints a heading with the result code, and the parameters only when the code is 0. Each
    /// value falls back from sWartosc to Wartosc to iWartosc.
    /// </summary>
    static void Wypisz(string co, int wynik, List<parametrOdczytowy> parametry)
    {
        Console.WriteLine($"== {co}: {wynik}");
        if (wynik == 0)
            foreach (var p in parametry)
                Console.WriteLine($"{p.nazwa}: {p.sWartosc ?? p.Wartosc?.ToString() ?? p.iWartosc.ToString()} {p.jednostka}");
    }

    static int Main(string[] args)
    {
        // A missing argument or a number above 255 throws here.
        byte port = byte.Parse(args[0]);
        var faun = new FaunProtokol(false, false);
        faun.UstawPortCom(port, 5, 0, 1000, false, false);
        // Arguments are evaluated left to right, so parametryOdczyt is read after the read call
        // returns.
        Wypisz("Dane fabryczne", faun.OdczytDanychFabrycznych(), faun.parametryOdczyt);
        Wypisz("Czas", faun.OdczytCzasu(), faun.parametryOdczyt);

        // The chart file goes to the dll folder, as the host program's installation has it.
        Directory.CreateDirectory("dll");
        var archiwa = new Archiwa();
        archiwa.UstawPortCom(port, 5, 0, false, false);
        archiwa.UstawCzasCzekania(1000);
        archiwa.Typ((byte)ArchiwaTyp.Dobowe);
        int wynik = archiwa.OdczytIlosciRekordowArch(false);
        Console.WriteLine($"== Ilości rekordów: {wynik}");
        wynik = archiwa.OdczytKonfiguracjiPojemnosciArchiwow(false);
        Console.WriteLine($"== Pojemności archiwów: {wynik}");
        wynik = archiwa.OdczytKonfiguracjiMetrologicznejObiegu(0, false);
        Console.WriteLine($"== Metrologia obiegu: {wynik}");
        // The daily record count is used only when the metrology read returned 0 and iRekord is
        // set. Otherwise ile is 0 and no record is read.
        int ile = wynik == 0 && archiwa.iRekord != null ? archiwa.iRekord[(int)ArchiwaTyp.Dobowe] : 0;
        for (int n = 0; n < ile; n++)
        {
            wynik = archiwa.OdczytRekorduArch(n, false);
            Console.WriteLine($"== Rekord dobowy {n}: {wynik}");
            // A failed record is reported and skipped, and the loop goes on to the next one.
            if (wynik != 0)
                continue;
            string[] wartosci = archiwa.sRekord(), jednostki = archiwa.sjRekord(), nazwy = archiwa.snRekord();
            // Units sit one slot ahead of values, so value i pairs with jednostki[i + 1]. Blank
            // values are skipped.
            for (int i = 0; i < wartosci.Length; i++)
                if (wartosci[i].Trim() != "")
                    Console.WriteLine($"{nazwy[i]}: {wartosci[i]} {jednostki[i + 1]}");
        }
        Console.WriteLine($"== Zamknij (dll/Wykres.txt): {archiwa.Zamknij()}");
        return 0;
    }
}
