/*
 * Decodes two configuration responses held in ramkaOdp into parametrOdczytowy entries appended to
 * parametryOdczyt: the additional communication module settings, and the network, optical port and
 * protocol address settings. Both methods start at daneUzytkownikaStart + 2 and walk the frame
 * with the shared cursor indeks, reading multi-byte values low byte first, so the order of reads
 * and indeks increments fixes the byte layout. Each entry keeps the raw field in iWartosc,
 * dWartosc or Wartosc, display text in sWartosc where a code maps to one, and a typWartosci tag.
 * Some steps read earlier entries back by their position from the end of parametryOdczyt, so
 * entries must be added in the order shown.
 */
using System;

namespace DalvoVex
{
    public partial class FaunProtokol
    {
        /// <summary>
        /// Besides adding entries, sets mnoznikEn, jednostkaEn, calls jedn.UstawJednostki and
        /// updates the second-module flags; mnoznikEn and jednostkaEn are set midway and then used
        /// by the analog scaling and the pulse unit table further down.
        /// </summary>
        private int analizaKonfModDod()
        {
            // Skips the first two bytes of user data; the first field is a 16-bit word stored low
            // byte first.
            indeks = daneUzytkownikaStart + 2;

            // p is a field, but it gets a fresh object for every entry, so each Add stores a
            // distinct object.
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj interfejsu";
            // Keeps the low 9 bits: bits 0-3 are the base code, while bits 4-5, 6-7 and 8 can
            // override it. Example: bytes 0x53, 0x00 give 0x0053, with bits 4-5 = 1 and bits 6-7 =
            // 1, so the first branch picks code 8.
            p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]) & 0x01FF;
            // The order of tests matters: the combined bits 4-5 and 6-7 case must come before the
            // bits 4-5-only case, and both win over bit 8 and the low nibble. The values 6 to 10
            // written into iWartosc are fixed codes assigned here, not raw bits.
            if((((p.iWartosc & 0x0030) >> 4) == 0x01) && (((p.iWartosc & 0x00C0) >> 6) == 0x01))
            {
                p.iWartosc = 8;
                p.sWartosc = "2 wyjścia + 2 wejścia imp.";
            }
            else if(((p.iWartosc & 0x0030) >> 4) == 0x01)
            {
                p.iWartosc = 6;
                p.sWartosc = "2 wyjścia imp.";
            }
            else if(((p.iWartosc & 0x0100) >> 8) == 0x01)
            {
                p.iWartosc = 7;
                p.sWartosc = "wyjścia anal.";
            }
            else
            {
                // Only the low nibble picks the text here, and iWartosc keeps the whole masked
                // word. Example: 0x0043 stays 0x43 while nibble 3 selects RS232.
                switch(p.iWartosc & 15)
                {
                    case 0: p.sWartosc = "Brak"; break;
                    case 1: p.sWartosc = "MBUS"; break;
                    case 2: p.sWartosc = "LonWorks"; break;
                    // Below command version 2 this gives the combined serial label; from version 2
                    // it gives plain RS232. Above version 2, bits 4-5 equal to 2 add a pulse
                    // output and code 10. Example: word 0x0023 at version 3 gives "RS232 + wyjście
                    // imp." and code 10.
                    case 3: if(numerWersjiRozkazu < 2) p.sWartosc = "RS232 / RS485";
                            else
                            {
                                p.sWartosc = "RS232";
                                if(NumerWersjiRozkazu > 2) 
                                    if((p.iWartosc & 0x0030) == 0x0020)
                                    {
                                        p.iWartosc = 10;
                                        p.sWartosc += " + wyjście imp.";
                                    }
                            } break;
                    case 4: p.sWartosc = "Radio WM-Bus"; break;
                    case 5: p.sWartosc = "Radio AIUT"; break;
                    // Code 6 is recognised only from version 2, and then iWartosc becomes 9.
                    case 6: if(numerWersjiRozkazu >= 2) { p.sWartosc = "RS485"; p.iWartosc = 9; } break;
                }
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Protokół";
            // Protocol is bits 9-12 of the same word. Example: bytes 0x00, 0x02 (word 0x0200) give
            // 1, MODBUS.
            p.iWartosc = (((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]) & 0x1E00) >> 9;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "MBUS / PK"; break;
                case 1: p.sWartosc = "MODBUS"; break;
                case 2: p.sWartosc = "LUMBUS"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            // The high byte of the word also carries flags. Bit 5 (word bit 13) is read only above
            // version 2. Bit 7 (word bit 15) marks an active second module from version 2, and
            // older versions force that flag to false.
            if(NumerWersjiRozkazu > 2)
                dodatkoweWyjscieImpulsoweNaModuleKomunikacyjnymDrugimAktywne = ((ramkaOdp[indeks + 1] & 0x20) > 0);
            if(numerWersjiRozkazu >= 2) drugiModulKomunikacyjnyAktywny = ((ramkaOdp[indeks + 1] & 0x80) > 0);
            else drugiModulKomunikacyjnyAktywny = false;
            // Moves past the two-byte word to the byte holding speed and parity.
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Prędkość";

            // The speed code joins bits 0-2 with bit 5 moved down to weight 8, giving 0-15.
            // Example: byte 0x22 gives 2 + 8 = 10, which is 115200; codes 11-15 fall to the
            // unknown text.
            p.iWartosc = (ramkaOdp[indeks] & 0x07) + ((ramkaOdp[indeks] & 0x20) >> 2);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "300"; break;
                case 1: p.sWartosc = "600"; break;
                case 2: p.sWartosc = "1200"; break;
                case 3: p.sWartosc = "2400"; break;
                case 4: p.sWartosc = "4800"; break;
                case 5: p.sWartosc = "9600"; break;
                case 6: p.sWartosc = "19200"; break;
                case 7: p.sWartosc = "38400"; break;
                case 8: p.sWartosc = "57600"; break;
                case 9: p.sWartosc = "76800"; break;
                case 10: p.sWartosc = "115200"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            // Bit 7 of the same byte is read from version 2; older versions force false.
            if(numerWersjiRozkazu >= 2) drugiModulKomunikacyjnyPredkoscWiekszaOd9600 = ((ramkaOdp[indeks] & 0x80) > 0);
            else drugiModulKomunikacyjnyPredkoscWiekszaOd9600 = false;

            p = new parametrOdczytowy();
            p.nazwa = "Parzystość";
            // Parity is bits 3-4 of the same byte. This post-increment is the only step past that
            // byte, so speed and the bit-7 flag must be read before it. Code 1 has no text and
            // shows as unknown.
            p.iWartosc = (ramkaOdp[indeks++] & 0x18) >> 3;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 2: p.sWartosc = "Parzyste"; break;
                case 3: p.sWartosc = "Nieparzyste"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj danych mbus";
            p.typWartosci = parametrOdczytowy.TypWartosci.MBUS;
            // Eight bytes are assembled low byte first into a UInt64. Each byte is widened before
            // shifting, because an int shift would use only the low 5 bits of the count and shifts
            // of 32 or more would wrap.
            p.Wartosc = (((UInt64)ramkaOdp[indeks + 7]) << 56) + (((UInt64)ramkaOdp[indeks + 6]) << 48) + (((UInt64)ramkaOdp[indeks + 5]) << 40) + (((UInt64)ramkaOdp[indeks + 4]) << 32) + (((UInt64)ramkaOdp[indeks + 3]) << 24) + (((UInt64)ramkaOdp[indeks + 2]) << 16) + (((UInt64)ramkaOdp[indeks + 1]) << 8) + ramkaOdp[indeks];
            indeks += 8;
            // The byte after the eight is the energy multiplier, kept in mnoznikEn for the analog
            // value calls and the pulse unit table below.
            mnoznikEn = ramkaOdp[indeks++];
            jedn.UstawJednostki((int)mnoznikEn);
            // The next byte picks the energy unit; unknown codes fall back to J.
            switch(ramkaOdp[indeks++])
            {
                case 0: jednostkaEn = "J"; break;
                case 1: jednostkaEn = "cal"; break;
                case 2: jednostkaEn = "Wh"; break;
                case 3: jednostkaEn = "MWh"; break;
                default: jednostkaEn = "J"; break;
            }
            // The raw value is replaced by an Mbus object built from it, the unit and the command
            // version. The unboxing cast matches the UInt64 type it was stored with.
            p.Wartosc = new Mbus((UInt64)p.Wartosc, jednostkaEn, numerWersjiRozkazu, true);
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj danych wyjścia anal. 1.";
            // The analog output type is bits 0-2. The circuit comes from bit 3 of the same byte,
            // and only the circuit read advances indeks.
            p.iWartosc = (ramkaOdp[indeks] & 0x07);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Moc chwilowa"; break;
                case 2: p.sWartosc = "Przepływ chwilowy"; break;
                case 3: p.sWartosc = "Temp. zas. chwilowa"; break;
                case 4: p.sWartosc = "Temp. pow. chwilowa"; break;
                case 5: p.sWartosc = "Różnica temp. chwilowa"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr obiegu wyjścia anal. 1.";
            // This post-increment moves past the type/circuit byte to the two 16-bit range words.
            p.iWartosc = ((ramkaOdp[indeks++] & 0x08) >> 3);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Obieg 1."; break;
                case 1: p.sWartosc = "Obieg 2."; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Wartość początkowa wyjścia 1.";
            // Start value is a 16-bit little-endian word; for example, 0x10, 0x27 give 10000. It
            // is passed in p to obliczMocPrzeplywTempPoOdczycie with the output type and
            // multiplier.
            p.dWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // p is not added yet, so Count - 2 is this output's type entry and Count - 1 its
            // circuit entry. Adding p first would move the index off the type.
            bajt = (byte)parametryOdczyt[parametryOdczyt.Count - 2].iWartosc;
            obliczMocPrzeplywTempPoOdczycie(p, bajt, (Int32)mnoznikEn);
            parametryOdczyt.Add(p);
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Wartość końcowa wyjścia 1.";
            p.dWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Reuses bajt, because after the start value was added, Count - 2 no longer points at
            // the type entry.
            obliczMocPrzeplywTempPoOdczycie(p, bajt, (Int32)mnoznikEn);
            parametryOdczyt.Add(p);
            indeks += 2;

            // Output 2 repeats output 1's layout: a type/circuit byte, then start and end words.
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj danych wyjścia anal. 2.";
            p.iWartosc = (ramkaOdp[indeks] & 0x07);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Moc chwilowa"; break;
                case 2: p.sWartosc = "Przepływ chwilowy"; break;
                case 3: p.sWartosc = "Temp. zas. chwilowa"; break;
                case 4: p.sWartosc = "Temp. pow. chwilowa"; break;
                case 5: p.sWartosc = "Różnica temp. chwilowa"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr obiegu wyjścia anal. 2.";
            p.iWartosc = ((ramkaOdp[indeks++] & 0x08) >> 3);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Obieg 1."; break;
                case 1: p.sWartosc = "Obieg 2."; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Wartość początkowa wyjścia 2.";
            p.dWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Same positional read as for output 1: Count - 2 is output 2's type entry before p is
            // added.
            bajt = (byte)parametryOdczyt[parametryOdczyt.Count - 2].iWartosc;
            obliczMocPrzeplywTempPoOdczycie(p, bajt, (Int32)mnoznikEn);
            parametryOdczyt.Add(p);
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Wartość koncowa wyjścia 2.";
            p.dWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            obliczMocPrzeplywTempPoOdczycie(p, bajt, (Int32)mnoznikEn);
            parametryOdczyt.Add(p);
            indeks += 2;

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj danych wyjścia imp. 1.";
            // One byte describes pulse output 1: bits 0-3 data type, bit 4 circuit, bits 5-6 unit
            // code. indeks advances only after the unit read.
            p.iWartosc = (ramkaOdp[indeks] & 0x0F);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Energia główna"; break;
                case 2: p.sWartosc = "Energia dodatkowa (chłód)"; break;
                case 3: p.sWartosc = "Energia taryfa 1."; break;
                case 4: p.sWartosc = "Energia taryfa 2."; break;
                case 5: p.sWartosc = "Objętość główna"; break;
                case 6: p.sWartosc = "Objętość dodatkowa"; break;
                case 7: p.sWartosc = "Objętość taryfa 1."; break;
                case 8: p.sWartosc = "Objętość taryfa 2."; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr obiegu wyjścia imp. 1.";
            p.iWartosc = (ramkaOdp[indeks] & 0x10) >> 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Obieg 1."; break;
                case 1: p.sWartosc = "Obieg 2."; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Jednostka wyjścia imp. 1.";
            p.iWartosc = (ramkaOdp[indeks++] & 0x60) >> 5;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN5T;
            // Row 0 holds energy-per-pulse texts and row 1 volume-per-pulse texts, with columns
            // 0-2 each one decade finer. mnoznikEn shifts the whole table by a decade and
            // jednostkaEn picks the J, cal or Wh texts for row 0. Example: mnoznikEn 1 with J
            // gives 0,1, 0,01 and 0,001 GJ/imp. Multipliers outside 0-3 leave every cell null.
            String[,] tab = new String[2, 3];
            switch((Int32)mnoznikEn)
            {
                case 0:
                    tab[1, 0] = "0,01 m3/imp";
                    tab[1, 1] = "0,001 m3/imp";
                    tab[1, 2] = "0,1 dm3/imp";
                    switch(jednostkaEn)
                    {
                        case "J":
                            tab[0, 0] = "0,01 GJ/imp";
                            tab[0, 1] = "0,001 GJ/imp";
                            tab[0, 2] = "0,1 MJ/imp";
                            break;
                        case "cal":
                            tab[0, 0] = "0,01 Gcal/imp";
                            tab[0, 1] = "0,001 Gcal/imp";
                            tab[0, 2] = "0,1 Mcal/imp";
                            break;
                        case "Wh":
                            tab[0, 0] = "1 kWh/imp";
                            tab[0, 1] = "0,1 kWh/imp";
                            tab[0, 2] = "0,01 kWh/imp";
                            break;
                    }
                    break;
                case 1:
                    tab[1, 0] = "0,1 m3/imp";
                    tab[1, 1] = "0,01 m3/imp";
                    tab[1, 2] = "0,001 m3/imp";
                    switch(jednostkaEn)
                    {
                        case "J":
                            tab[0, 0] = "0,1 GJ/imp";
                            tab[0, 1] = "0,01 GJ/imp";
                            tab[0, 2] = "0,001 GJ/imp";
                            break;
                        case "cal":
                            tab[0, 0] = "0,1 Gcal/imp";
                            tab[0, 1] = "0,01 Gcal/imp";
                            tab[0, 2] = "0,001 Gcal/imp";
                            break;
                        case "Wh":
                            tab[0, 0] = "10 kWh/imp";
                            tab[0, 1] = "1 kWh/imp";
                            tab[0, 2] = "0,1 kWh/imp";
                            break;
                    }
                    break;
                case 2:
                    tab[1, 0] = "1 m3/imp";
                    tab[1, 1] = "0,1 m3/imp";
                    tab[1, 2] = "0,01 m3/imp";
                    switch(jednostkaEn)
                    {
                        case "J":
                            tab[0, 0] = "1 GJ/imp";
                            tab[0, 1] = "0,1 GJ/imp";
                            tab[0, 2] = "0,01 GJ/imp";
                            break;
                        case "cal":
                            tab[0, 0] = "1 Gcal/imp";
                            tab[0, 1] = "0,1 Gcal/imp";
                            tab[0, 2] = "0,01 Gcal/imp";
                            break;
                        case "Wh":
                            tab[0, 0] = "0,1 MWh/imp";
                            tab[0, 1] = "0,01 MWh/imp";
                            tab[0, 2] = "0,001 MWh/imp";
                            break;
                    }
                    break;
                case 3:
                    tab[1, 0] = "10 m3/imp";
                    tab[1, 1] = "1 m3/imp";
                    tab[1, 2] = "0,1 m3/imp";
                    switch(jednostkaEn)
                    {
                        case "J":
                            tab[0, 0] = "10 GJ/imp";
                            tab[0, 1] = "1 GJ/imp";
                            tab[0, 2] = "0,1 GJ/imp";
                            break;
                        case "cal":
                            tab[0, 0] = "10 Gcal/imp";
                            tab[0, 1] = "1 Gcal/imp";
                            tab[0, 2] = "0,1 Gcal/imp";
                            break;
                        case "Wh":
                            tab[0, 0] = "1 MWh/imp";
                            tab[0, 1] = "0,1 MWh/imp";
                            tab[0, 2] = "0,01 MWh/imp";
                            break;
                    }
                    break;
            }
            // Wartosc holds the table and iWartosc the two-bit unit code, which ranges 0-3.
            p.Wartosc = tab;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj danych wyjścia imp. 2.";
            p.iWartosc = (ramkaOdp[indeks] & 0x0F);
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Energia główna"; break;
                case 2: p.sWartosc = "Energia dodatkowa (chłód)"; break;
                case 3: p.sWartosc = "Energia taryfa 1."; break;
                case 4: p.sWartosc = "Energia taryfa 2."; break;
                case 5: p.sWartosc = "Objętość główna"; break;
                case 6: p.sWartosc = "Objętość dodatkowa"; break;
                case 7: p.sWartosc = "Objętość taryfa 1."; break;
                case 8: p.sWartosc = "Objętość taryfa 2."; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr obiegu wyjścia imp. 2.";
            p.iWartosc = (ramkaOdp[indeks] & 0x10) >> 4;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Obieg 1."; break;
                case 1: p.sWartosc = "Obieg 2."; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Jednostka wyjścia imp. 2.";
            // Same bit layout as pulse output 1, read from the next byte.
            p.iWartosc = (ramkaOdp[indeks++] & 0x60) >> 5;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN5T;
            // Gives output 2 the same array object as output 1, so both use one multiplier and
            // unit set; writing into tab later would change both entries.
            p.Wartosc = tab;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr wejścia dodatkowego dla wejścia 1 modułu";
            // The whole byte is used: 0-3 name an auxiliary input and 0xFF marks it inactive.
            p.iWartosc = ramkaOdp[indeks++];
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Wejście 1"; break;
                case 1: p.sWartosc = "Wejście 2"; break;
                case 2: p.sWartosc = "Wejście 3"; break;
                case 3: p.sWartosc = "Wejście 4"; break;
                case 0xFF: p.sWartosc = "Nie aktywne"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            // Called between the two input-number reads; whatever indeks it leaves is where the
            // input 2 number is read.
            aWejscieImp("wejścia 1");

            p = new parametrOdczytowy();
            p.nazwa = "Nr wejścia dodatkowego dla wejścia 2 modułu";
            p.iWartosc = ramkaOdp[indeks++];
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Wejście 1"; break;
                case 1: p.sWartosc = "Wejście 2"; break;
                case 2: p.sWartosc = "Wejście 3"; break;
                case 3: p.sWartosc = "Wejście 4"; break;
                case 0xFF: p.sWartosc = "Nie aktywne"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            parametryOdczyt.Add(p);

            aWejscieImp("wejścia 2");

            p = new parametrOdczytowy();
            p.nazwa = "Typ wejścia dodatkowego 1";
            // Bits 0-3 of one byte mark each auxiliary input as pulse type (1) or other (0).
            // indeks is not advanced after this byte.
            p.iWartosc = ramkaOdp[indeks] & 0x01;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            if(p.iWartosc == 0x01) p.sWartosc = "impulsowe";
            else p.sWartosc = "inne";
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Typ wejścia dodatkowego 2";
            p.iWartosc = (ramkaOdp[indeks] & 0x02) >> 1;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            if(p.iWartosc == 0x01) p.sWartosc = "impulsowe";
            else p.sWartosc = "inne";
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Typ wejścia dodatkowego 3";
            p.iWartosc = (ramkaOdp[indeks] & 0x04) >> 2;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            if(p.iWartosc == 0x01) p.sWartosc = "impulsowe";
            else p.sWartosc = "inne";
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Typ wejścia dodatkowego 4";
            p.iWartosc = (ramkaOdp[indeks] & 0x08) >> 3;
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            if(p.iWartosc == 0x01) p.sWartosc = "impulsowe";
            else p.sWartosc = "inne";
            parametryOdczyt.Add(p);

            return 0;
        }

        /// <summary>
        /// Uses the same start offset and cursor as the module method. Fields are single bytes or
        /// little-endian multi-byte values, and the last unit byte wraps an earlier entry.
        /// </summary>
        private Int32 analizaKonfSiecOpto()
        {
            indeks = daneUzytkownikaStart + 2;

            p = new parametrOdczytowy();
            p.nazwa = "Nr sieciowy obiegu 1.";
            // One byte per circuit network number, so each ranges 0-255.
            p.iWartosc = ramkaOdp[indeks++];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr sieciowy obiegu 2.";
            p.iWartosc = ramkaOdp[indeks++];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Nr klienta obiegu 1.";
            // Four bytes, low first, go into an int. A top byte of 0x80 or more makes the value
            // negative, and ToString("x") then prints its two's-complement bits; for example, 00
            // 00 00 80 gives 80000000. Circuit 1 is padded to eight digits, so 2B 1A 00 00 gives
            // 00001a2b.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString("x").PadLeft(8, '0');
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            parametryOdczyt.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Nr klienta obiegu 2.";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Hex text without padding; for example, 0x1A2B gives 1a2b.
            p.sWartosc = p.iWartosc.ToString("x");
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            parametryOdczyt.Add(p);
            indeks += 4;

            p = new parametrOdczytowy();
            p.nazwa = "Prędkość opto";
            // Bits 0-2 give speed codes 0-6, and 7 shows as unknown. Parity shares this byte and
            // is the read that advances indeks.
            p.iWartosc = ramkaOdp[indeks] & 0x07;
            p.jednostka = "b/s";
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "300"; break;
                case 1: p.sWartosc = "600"; break;
                case 2: p.sWartosc = "1200"; break;
                case 3: p.sWartosc = "2400"; break;
                case 4: p.sWartosc = "4800"; break;
                case 5: p.sWartosc = "9600"; break;
                case 6: p.sWartosc = "14400"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Parzystość opto";
            // Bits 3-4; code 1 has no text and shows as unknown.
            p.iWartosc = (ramkaOdp[indeks++] & 0x18) >> 3;
            switch(p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 2: p.sWartosc = "Parzyste"; break;
                case 3: p.sWartosc = "Nieparzyste"; break;
                default: p.sWartosc = "Nieznana wartość"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.BIN;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Czas aktywności opto";
            // Active time in seconds from one byte, so 0-255.
            p.iWartosc = ramkaOdp[indeks++];
            p.jednostka = "s";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Maska ramki Mbus";
            // Stored as a raw UInt64 for now; it is wrapped into an Mbus object once the unit byte
            // after the two addresses is read.
            p.Wartosc = (((UInt64)ramkaOdp[indeks + 7]) << 56) + (((UInt64)ramkaOdp[indeks + 6]) << 48) + (((UInt64)ramkaOdp[indeks + 5]) << 40) + (((UInt64)ramkaOdp[indeks + 4]) << 32) + (((UInt64)ramkaOdp[indeks + 3]) << 24) + (((UInt64)ramkaOdp[indeks + 2]) << 16) + (((UInt64)ramkaOdp[indeks + 1]) << 8) + ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.MBUS;
            parametryOdczyt.Add(p);
            indeks += 8;

            p = new parametrOdczytowy();
            p.nazwa = "Adres Lumbus";
            p.iWartosc = ramkaOdp[indeks++];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Adres Modbus";
            p.iWartosc = ramkaOdp[indeks++];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);

            // The unit byte follows the Modbus address. Lumbus and Modbus were added after the
            // mask, so Count - 3 is the mask entry. Codes 0-3 wrap it in an Mbus with J, cal, kWh
            // or MWh and false as the last argument; any other code leaves the raw UInt64. indeks
            // stays on this byte.
            switch(ramkaOdp[indeks])
            {
                case 0: 
                    parametryOdczyt[parametryOdczyt.Count - 3].Wartosc = new Mbus((UInt64)parametryOdczyt[parametryOdczyt.Count - 3].Wartosc, "J", numerWersjiRozkazu, false);
                    break;
                case 1: 
                    parametryOdczyt[parametryOdczyt.Count - 3].Wartosc = new Mbus((UInt64)parametryOdczyt[parametryOdczyt.Count - 3].Wartosc, "cal", numerWersjiRozkazu, false);
                    break;
                case 2:
                    parametryOdczyt[parametryOdczyt.Count - 3].Wartosc = new Mbus((UInt64)parametryOdczyt[parametryOdczyt.Count - 3].Wartosc, "kWh", numerWersjiRozkazu, false);
                    break;
                case 3:
                    parametryOdczyt[parametryOdczyt.Count - 3].Wartosc = new Mbus((UInt64)parametryOdczyt[parametryOdczyt.Count - 3].Wartosc, "MWh", numerWersjiRozkazu, false);
                    break;
            }

            return 0;
        }
    }
}
