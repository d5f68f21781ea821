/*
 * Decodes configuration fields from a device response frame (a byte list) into readable parameter
 * entries appended to the shared list rekord. Every method reads from ramkaOdp at the shared
 * cursor indeks, builds a parametrOdczytowy in the shared field p with a name, raw integer,
 * display text and sometimes a scaled value and unit, adds it, and advances indeks so the next
 * method starts on the next field. Several methods find earlier entries by counting back from the
 * end of rekord, so the number and order of Add calls must not change. The int-returning methods
 * catch any exception, such as reading past a short frame, store its message in ostatniBlad and
 * return -1, otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalvoVex
{
    public partial class Archiwa: IArchiwa
    {
        /// <summary>
        /// Reads a new and an old counter value around whatever aKonfiguracjaWejscia appends, then
        /// takes unit and multiplier from the entry that call appended last, directly before the
        /// old value. Eight bytes are consumed here plus whatever aKonfiguracjaWejscia consumes.
        /// </summary>
        void aLicznikWdx(string wdx, List<byte> ramkaOdp)
        {
            
            // The index k of this entry is kept because rekord grows before the entry is
            // revisited.
            p = new parametrOdczytowy();
            p.nazwa = "Nowa wartość licznika " + wdx;
            // Four bytes are assembled low byte first into an int; a top byte of 0x80 or more
            // makes the result negative. Example: bytes 10 27 00 00 hex give 0x2710 = 10000.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            k = rekord.Count();
            rekord.Add(p);
            indeks += 4;
            // Must run between the two counter reads, because its bytes sit between them in the
            // frame and its appended entries are what the lookups below count back to.
            aKonfiguracjaWejscia(wdx, ramkaOdp);
            p = new parametrOdczytowy();
            p.nazwa = "Stara wartość licznika " + wdx;
            // Same little-endian layout as the new value, read from the four bytes after the input
            // configuration.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks += 4;
            // Count-1 is the old value just added, so Count-2 is the last entry appended by
            // aKonfiguracjaWejscia; both counters take its unit.
            rekord[k].jednostka = rekord[rekord.Count() - 2].jednostka;
            rekord[rekord.Count() - 1].jednostka = rekord[rekord.Count() - 2].jednostka;
            // The entry three places before the old value acts as the switch between a scaled
            // display and an empty one. If aKonfiguracjaWejscia appended only two entries, Count-4
            // is the new counter itself.
            if (rekord[rekord.Count() - 4].iWartosc == 1)
            {
                // Scaled value is raw count times the dWartosc of that preceding entry; with raw
                // 250 and a multiplier of 0.01 this gives 2.5, formatted with wdxZaokraglenie.
                rekord[k].dWartosc = rekord[k].iWartosc * rekord[rekord.Count() - 2].dWartosc;
                rekord[k].sWartosc = rekord[k].dWartosc.ToString(jednostkiMnozniki.wdxZaokraglenie);
                rekord[rekord.Count() - 1].dWartosc = rekord[rekord.Count() - 1].iWartosc * rekord[rekord.Count() - 2].dWartosc;
                rekord[rekord.Count() - 1].sWartosc = rekord[rekord.Count() - 1].dWartosc.ToString(jednostkiMnozniki.wdxZaokraglenie);
            }
            else
            {
                // Without the flag both counters show no text, though their iWartosc still holds
                // the raw number.
                rekord[k].sWartosc = "";
                rekord[rekord.Count() - 1].sWartosc = "";
            }
        }
        /// <summary>
        /// Decodes one additional-module block, which always spans 11 bytes: a 16-bit type word,
        /// then a settings byte, then padding skipped in one jump.
        /// </summary>
        void aModulDodatkowy(string nrModulu, List<byte> ramkaOdp)
        {
                p = new parametrOdczytowy();
                p.nazwa = "Rodzaj interfejsu nr " + nrModulu;
                // Addition binds tighter than &, so the mask applies to the whole 16-bit
                // little-endian word and keeps its low nine bits.
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks] & 511;
                // Bits 4-5 and 6-7 are tested as two-bit fields equal to 1; the combined and
                // single pulse cases and bit 8 are replaced by synthetic codes 8, 5, 6 and 7,
                // which take priority over the low nibble.
                if (((p.iWartosc & 48) >> 4) == 1 && ((p.iWartosc & 192) >> 6) == 1)
                {
                    p.iWartosc = 8;
                    p.sWartosc = "2 wyjścia + 2 wejścia imp.";
                }
                else
                    if (((p.iWartosc & 48) >> 4) == 1)
                    {
                        p.iWartosc = 5;
                        p.sWartosc = "2 wyjścia imp.";
                    }
                    else
                        if (((p.iWartosc & 192) >> 6) == 1)
                        {
                            p.iWartosc = 6;
                            p.sWartosc = "2 wejścia imp.";
                        }
                        else
                            if (((p.iWartosc & 256) >> 8) == 1)
                            {
                                p.iWartosc = 7;
                                p.sWartosc = "wyjścia anal.";
                            }
                            else
                            {
                                // Only the low nibble picks the text, but iWartosc keeps the full
                                // nine-bit value; a nibble of 5 to 15, or any other bits left set,
                                // leaves sWartosc unset.
                                switch (p.iWartosc & 15)
                                {
                                    case 0:
                                        p.sWartosc = "Brak";
                                        break;
                                    case 1:
                                        p.sWartosc = "MBUS";
                                        break;
                                    case 2:
                                        p.sWartosc = "LonWorks";
                                        break;
                                    case 3:
                                        p.sWartosc = "RS232 / RS485";
                                        break;
                                    case 4:
                                        p.sWartosc = "Radio";
                                        break;
                                }
                            }
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                // Code 0 and the synthetic codes above 4 have no serial settings, so the whole
                // 11-byte block is skipped at once.
                if (rekord[rekord.Count() - 1].iWartosc == 0 || rekord[rekord.Count() - 1].iWartosc > 4)
                    indeks += 11;
                else
                {
                    // Only codes 1 (MBUS) and 3 (RS232 / RS485) get a protocol entry; LonWorks and
                    // Radio go straight to speed and parity.
                    if (rekord[rekord.Count() - 1].iWartosc != 2 && rekord[rekord.Count() - 1].iWartosc != 4)
                    {
                        p = new parametrOdczytowy();
                        p.nazwa = "Protokół";
                        // The protocol sits in bits 9-12 of the same type word, before indeks
                        // moves. Example: word 0x0201 gives type 1 and (0x0200 >> 9) = 1, MODBUS.
                        p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks] & 7680) >> 9;
                        p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                        switch (p.iWartosc)
                        {
                            case 0: p.sWartosc = "MBUS / PK"; break;
                            case 1: p.sWartosc = "MODBUS"; break;
                            case 2: p.sWartosc = "LUMBUS"; break;
                            default: p.sWartosc = "Nieznana wartość"; break;
                        }
                        rekord.Add(p);
                    }
                    // Moves past the two-byte type word to the settings byte that holds both speed
                    // and parity.
                    indeks += 2;
                    p = new parametrOdczytowy();
                    p.nazwa = "Prędkość";
                    // Speed code is the low three bits; codes 6 and 7 show as unknown.
                    p.iWartosc = ramkaOdp[indeks] & 7;
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    switch (p.iWartosc)
                    {
                        case 0: p.sWartosc = "300"; break;
                        case 1: p.sWartosc = "600"; break;
                        case 2: p.sWartosc = "1200"; break;
                        case 3: p.sWartosc = "2400"; break;
                        case 4: p.sWartosc = "4800"; break;
                        case 5: p.sWartosc = "9600"; break;
                        default: p.sWartosc = "Nieznana wartość"; break;
                    }
                    rekord.Add(p);
                    p = new parametrOdczytowy();
                    p.nazwa = "Parzystość";
                    // Parity is bits 3-4 of the same byte; code 1 falls to the unknown text.
                    p.iWartosc = (ramkaOdp[indeks] & 24) >> 3;
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    switch (p.iWartosc)
                    {
                        case 0: p.sWartosc = "Brak"; break;
                        case 2: p.sWartosc = "Parzyste"; break;
                        case 3: p.sWartosc = "Nieparzyste"; break;
                        default: p.sWartosc = "Nieznana wartość"; break;
                    }
                    rekord.Add(p);
                    // Nine more bytes close the 11-byte block (2 for the type word plus 9).
                    indeks += 9;
                }
            
        }
        /// <summary>
        /// Decodes one analog-output block of 5 bytes: a kind byte, then 16-bit start and end
        /// values scaled according to that kind.
        /// </summary>
        void aKonfWyjsciaAnal(string nr, List<byte> ramkaOdp)
        {
                    p = new parametrOdczytowy();
                    p.nazwa = "Rodzaj danych wyjścia anal. " + nr;
                    // Kind is the low three bits; 6 and 7 become unknown text but still count as
                    // non-zero below.
                    p.iWartosc = ramkaOdp[indeks] & 7;
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    switch (p.iWartosc)
                    {
                        case 0: p.sWartosc = "Brak"; break;
                        case 1: p.sWartosc = "Moc chwilowa"; break;
                        case 2: p.sWartosc = "Przepływ chwilowy"; break;
                        case 3: p.sWartosc = "Temp. zas. chwilowa"; break;
                        case 4: p.sWartosc = "Temp. pow. chwilowa"; break;
                        case 5: p.sWartosc = "Różnica temp. chwilowa"; break;
                        default: p.sWartosc = "Nieznana wartość"; break;
                    }
                    rekord.Add(p);
                    // With no kind the two unused 16-bit values are skipped together with the kind
                    // byte, keeping the block at 5 bytes.
                    if (p.iWartosc == 0)
                        indeks += 5;
                    else
                    {
                        indeks++;
                        p = new parametrOdczytowy();
                        p.nazwa = "Wartość początkowa wyjścia anal. " + nr;
                        // Little-endian 16-bit value, so it ranges 0 to 65535 before scaling.
                        p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                        // The start entry is not yet added, so Count-1 is the kind entry. Kinds 6
                        // and 7 match no case and leave the scaled value, text and unit unset.
                        // Example: kind 3 with a raw value of 500 and multiplier m gives 500*m in
                        // tempJedn.
                        switch (rekord[rekord.Count() - 1].iWartosc)
                        {
                            case 1: p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie); p.jednostka = jednostkiMnozniki.mocJedn; break;
                            case 2: p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie); p.jednostka = jednostkiMnozniki.przeplywJedn; break;
                            case 3:
                            case 4:
                            case 5: p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); p.jednostka = jednostkiMnozniki.tempJedn; break;
                        }
                        p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                        rekord.Add(p);
                        indeks += 2;
                        p = new parametrOdczytowy();
                        p.nazwa = "Wartość końcowa wyjścia anal. " + nr;
                        p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                        // The start value was added in between, so the kind entry is now at
                        // Count-2.
                        switch (rekord[rekord.Count() - 2].iWartosc)
                        {
                            case 1: p.dWartosc = p.iWartosc * jednostkiMnozniki.mocMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie); p.jednostka = jednostkiMnozniki.mocJedn; break;
                            case 2: p.dWartosc = p.iWartosc * jednostkiMnozniki.przeplywMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie); p.jednostka = jednostkiMnozniki.przeplywJedn; break;
                            case 3:
                            case 4:
                            case 5: p.dWartosc = p.iWartosc * jednostkiMnozniki.tempMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); p.jednostka = jednostkiMnozniki.tempJedn; break;
                        }
                        p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                        rekord.Add(p);
                        indeks += 2;
                    }
                
        }
        /// <summary>
        /// Decodes one pulse-output byte: the low nibble is the counted quantity and bits 5-6 the
        /// pulse weight, whose text depends on the flowmeter multiplier and the energy unit.
        /// </summary>
        void aKonfWyjsciaImp(string nr, List<byte> ramkaOdp)
        {
                    p = new parametrOdczytowy();
                    p.nazwa = "Rodzaj danych wyjścia imp. " + nr;
                    // Kinds 1-4 are energy registers and 5-8 volume registers; 9 to 15 show as
                    // unknown but still lead on to a weight entry.
                    p.iWartosc = ramkaOdp[indeks] & 15;
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    switch (p.iWartosc)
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
                    rekord.Add(p);
                    // With no quantity the weight bits are ignored and only this byte is consumed.
                    if ((rekord[rekord.Count() - 1].iWartosc & 15) == 0)
                        indeks++;
                    else
                    {
                        p = new parametrOdczytowy();
                        p.nazwa = "Jednostka wyjścia imp. " + nr;
                        // The post-increment reads the same byte as the kind and then moves past
                        // it, so the method always consumes one byte.
                        p.iWartosc = (ramkaOdp[indeks++] & 96) >> 5;
                        p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                        // Each step of mnoznikPrzeplywomierza from 0 to 3 raises every weight by a
                        // factor of ten. A weight code of 3, a multiplier outside 0-3 or an
                        // unlisted energiaJedn leaves sWartosc unset.
                        switch (jednostkiMnozniki.mnoznikPrzeplywomierza)
                        {
                            case 0:
                                // The weight entry is not yet added, so Count-1 is still the kind
                                // entry; kinds above 4 take the volume texts.
                                if (rekord[rekord.Count() - 1].iWartosc > 4)
                                {
                                    switch (p.iWartosc)
                                    {
                                        case 0: p.sWartosc = "0,1 dm3/imp"; break;
                                        case 1: p.sWartosc = "0,001 m3/imp"; break;
                                        case 2: p.sWartosc = "0,01 m3/imp"; break;
                                    }
                                }
                                else
                                    switch (jednostkiMnozniki.energiaJedn)
                                    {
                                        case "GJ":
                                        // Energy texts are grouped by unit family: joule, calorie
                                        // or watt-hour. Example: multiplier 1, energiaJedn "kWh"
                                        // and weight code 2 give "0,01 MWh/imp".
                                        case "J": switch (p.iWartosc) { case 0: p.sWartosc = "0,1 MJ/imp"; break; case 1: p.sWartosc = "0,001 GJ/imp"; break; case 2: p.sWartosc = "0,01 GJ/imp"; break; } break;
                                        case "GCAL":
                                        case "cal": switch (p.iWartosc) { case 0: p.sWartosc = "0,1 Mcal/imp"; break; case 1: p.sWartosc = "0,001 Gcal/imp"; break; case 2: p.sWartosc = "0,01 Gcal/imp"; break; } break;
                                        case "Wh":
                                        case "kWh":
                                        case "MWh": switch (p.iWartosc) { case 0: p.sWartosc = "0,01 kWh/imp"; break; case 1: p.sWartosc = "0,1 kWh/imp"; break; case 2: p.sWartosc = "1 kWh/imp"; break; } break;
                                    }
                                break;
                            case 1:
                                if (rekord[rekord.Count() - 1].iWartosc > 4)
                                {
                                    switch (p.iWartosc)
                                    {
                                        case 0: p.sWartosc = "0,001 m3/imp"; break;
                                        case 1: p.sWartosc = "0,01 m3/imp"; break;
                                        case 2: p.sWartosc = "0,1 m3/imp"; break;
                                    }
                                }
                                else
                                    switch (jednostkiMnozniki.energiaJedn)
                                    {
                                        case "GJ":
                                        case "J": switch (p.iWartosc) { case 0: p.sWartosc = "0,001 GJ/imp"; break; case 1: p.sWartosc = "0,01 GJ/imp"; break; case 2: p.sWartosc = "0,1 GJ/imp"; break; } break;
                                        case "GCAL":
                                        case "cal": switch (p.iWartosc) { case 0: p.sWartosc = "0,001 Gcal/imp"; break; case 1: p.sWartosc = "0,01 Gcal/imp"; break; case 2: p.sWartosc = "0,1 Gcal/imp"; break; } break;
                                        case "Wh":
                                        case "kWh":
                                        case "MWh": switch (p.iWartosc) { case 0: p.sWartosc = "0,1 kWh/imp"; break; case 1: p.sWartosc = "1 kWh/imp"; break; case 2: p.sWartosc = "0,01 MWh/imp"; break; } break;
                                    }
                                break;
                            case 2:
                                if (rekord[rekord.Count() - 1].iWartosc > 4)
                                {
                                    switch (p.iWartosc)
                                    {
                                        case 0: p.sWartosc = "0,01 m3/imp"; break;
                                        case 1: p.sWartosc = "0,1 m3/imp"; break;
                                        case 2: p.sWartosc = "1 m3/imp"; break;
                                    }
                                }
                                else
                                    switch (jednostkiMnozniki.energiaJedn)
                                    {
                                        case "GJ":
                                        case "J": switch (p.iWartosc) { case 0: p.sWartosc = "0,01 GJ/imp"; break; case 1: p.sWartosc = "0,1 GJ/imp"; break; case 2: p.sWartosc = "1 GJ/imp"; break; } break;
                                        case "GCAL":
                                        case "cal": switch (p.iWartosc) { case 0: p.sWartosc = "0,01 Gcal/imp"; break; case 1: p.sWartosc = "0,1 Gcal/imp"; break; case 2: p.sWartosc = "1 Gcal/imp"; break; } break;
                                        case "Wh":
                                        case "kWh":
                                        case "MWh": switch (p.iWartosc) { case 0: p.sWartosc = "1 kWh/imp"; break; case 1: p.sWartosc = "0,01 MWh/imp"; break; case 2: p.sWartosc = "0,1 MWh/imp"; break; } break;
                                    }
                                break;
                            case 3:
                                if (rekord[rekord.Count() - 1].iWartosc > 4)
                                {
                                    switch (p.iWartosc)
                                    {
                                        case 0: p.sWartosc = "0,1 m3/imp"; break;
                                        case 1: p.sWartosc = "1 m3/imp"; break;
                                        case 2: p.sWartosc = "10 m3/imp"; break;
                                    }
                                }
                                else
                                    switch (jednostkiMnozniki.energiaJedn)
                                    {
                                        case "GJ":
                                        case "J": switch (p.iWartosc) { case 0: p.sWartosc = "0,1 GJ/imp"; break; case 1: p.sWartosc = "1 GJ/imp"; break; case 2: p.sWartosc = "10 GJ/imp"; break; } break;
                                        case "GCAL":
                                        case "cal": switch (p.iWartosc) { case 0: p.sWartosc = "0,1 Gcal/imp"; break; case 1: p.sWartosc = "1 Gcal/imp"; break; case 2: p.sWartosc = "10 Gcal/imp"; break; } break;
                                        case "Wh":
                                        case "kWh":
                                        case "MWh": switch (p.iWartosc) { case 0: p.sWartosc = "0,01 MWh/imp"; break; case 1: p.sWartosc = "0,1 MWh/imp"; break; case 2: p.sWartosc = "1 MWh/imp"; break; } break;
                                    }
                                break;
                        }
                        rekord.Add(p);
                    }                
            
        }
        /// <summary>
        /// Decodes the circuit user settings: dT insensitivity, cold and tariff flags, cold
        /// threshold and two tariff thresholds, 18 bytes in all. Each threshold slot is stepped
        /// over even when its entry is omitted.
        /// </summary>
        int aUzytkownikObiegu(List<byte> ramkaOdp)
        {
            try
            {
                p = new parametrOdczytowy();
                p.nazwa = "Nieczułość dT pomiaru energii";
                // Stored in thousandths of a degree; 1500 becomes 1.5 and shows as "1.5" or "1,5"
                // depending on culture.
                p.dWartosc = ((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]) / 1000.0;
                p.sWartosc = p.dWartosc.ToString("f1");
                p.jednostka = "C";
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                rekord.Add(p);
                indeks += 4;
                // Appends exactly five entries and consumes two bytes; the back references below
                // depend on that count.
                konfChloduCieplaTaryf(ramkaOdp);
                // Recorded before the optional cold threshold so the tariff kinds can be found at
                // fixed offsets whether or not that threshold gets added.
                indeksKonf = rekord.Count();
                // Count-5 and Count-4 are the cold register and cold threshold activation flags;
                // the threshold is shown only when both are set.
                if (rekord[rekord.Count() - 5].iWartosc > 0 && rekord[rekord.Count() - 4].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Próg pomiaru chłodu";
                    p.dWartosc = ((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]) / 1000.0;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    p.jednostka = "C";
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                }
                // The four threshold bytes are skipped whether or not they were shown, keeping the
                // frame aligned.
                indeks += 4;
                // indeksKonf-3 is the kind of tariff 1 and indeksKonf-2 the kind of tariff 2,
                // which choose the scaling. Kinds 6 and 7 match no case, leaving sWartosc and the
                // unit unset.
                if (rekord[indeksKonf - 3].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Próg dla 1. taryfy";
                    // The raw int is stored in dWartosc unscaled and then multiplied in place by
                    // the matching factor.
                    p.dWartosc = ((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                    switch (rekord[indeksKonf - 3].iWartosc)
                    {
                        case 1: p.dWartosc *= jednostkiMnozniki.mocMn; p.jednostka = jednostkiMnozniki.mocJedn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie); break;
                        case 2: p.dWartosc *= jednostkiMnozniki.przeplywMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie); p.jednostka = jednostkiMnozniki.przeplywJedn; break;
                        case 3:
                        case 4:
                        case 5: p.dWartosc *= jednostkiMnozniki.tempMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); p.jednostka = jednostkiMnozniki.tempJedn; break;
                        case 0: p.jednostka = ""; p.sWartosc = p.dWartosc.ToString("f0"); break;
                    }
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                }
                indeks += 4;
                if (rekord[indeksKonf - 2].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Próg dla 2. taryfy";
                    p.dWartosc = ((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                    switch (rekord[indeksKonf - 2].iWartosc)
                    {
                        case 1: p.dWartosc *= jednostkiMnozniki.mocMn; p.jednostka = jednostkiMnozniki.mocJedn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.mocZaokraglenie); break;
                        case 2: p.dWartosc *= jednostkiMnozniki.przeplywMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.przeplywZaokraglenie); p.jednostka = jednostkiMnozniki.przeplywJedn; break;
                        case 3:
                        case 4:
                        case 5: p.dWartosc *= jednostkiMnozniki.tempMn; p.sWartosc = p.dWartosc.ToString(jednostkiMnozniki.tempZaokraglenie); p.jednostka = jednostkiMnozniki.tempJedn; break;
                        case 0: p.jednostka = ""; p.sWartosc = p.dWartosc.ToString("f0"); break;
                    }
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                }
                indeks += 4;
            }
            catch (Exception e)
            {
                // Keeps the message for the caller; entries added before the failure stay in
                // rekord and indeks stays where it had reached.
                ostatniBlad = e.Message;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Splits one flag byte into cold register, cold threshold and two tariff kinds, then reads
        /// the tariff counting mode from the next byte. Example: 0x27 gives cold on, threshold on,
        /// tariff 1 and tariff 2 both power.
        /// </summary>
        void konfChloduCieplaTaryf(List<byte> ramkaOdp)
        {
            p = new parametrOdczytowy();
            p.nazwa = "Aktywacja rejestru chłodu";
            // Bits 0 and 1 are single flags, so both switches cover every value.
            p.iWartosc = ramkaOdp[indeks] & 1;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywne"; break;
                case 1: p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Aktywacja progu pomiaru chłodu";
            p.iWartosc = (ramkaOdp[indeks] & 2) >> 1;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywne"; break;
                case 1: p.sWartosc = "Aktywne"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj taryfy 1.";
            // Bits 2-4 give tariff 1 kind 0 to 7; codes 6 and 7 get no text.
            p.iWartosc = (ramkaOdp[indeks] & 28) >> 2;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Moc"; break;
                case 2: p.sWartosc = "Przepływ"; break;
                case 3: p.sWartosc = "Temp. zasilania"; break;
                case 4: p.sWartosc = "Temp. powrotu"; break;
                case 5: p.sWartosc = "Różnica temp."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj taryfy 2.";
            // Bits 5-7 give tariff 2 kind in the same coding.
            p.iWartosc = (ramkaOdp[indeks] & 224) >> 5;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Brak"; break;
                case 1: p.sWartosc = "Moc"; break;
                case 2: p.sWartosc = "Przepływ"; break;
                case 3: p.sWartosc = "Temp. zasilania"; break;
                case 4: p.sWartosc = "Temp. powrotu"; break;
                case 5: p.sWartosc = "Różnica temp."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            // The counting mode is bit 0 of the following byte; the final increment leaves indeks
            // past both bytes.
            indeks++;
            p = new parametrOdczytowy();
            p.nazwa = "Sposób naliczania wartości taryfy";
            p.iWartosc = ramkaOdp[indeks] & 1;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Proporcjonalnie"; break;
                case 1: p.sWartosc = "W całości"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            rekord.Add(p);
            indeks++;
        }
        /// <summary>
        /// Picks the failure-detection decoder by command version; any version other than 0 or 1
        /// returns 0 without adding entries or moving indeks.
        /// </summary>
        int aWykrywaniaAwarii(string nrObiegu, List<byte> ramkaOdp)
        {
            if (nrWersjiRozkazu == 0) return(aWykrywaniaAwarii0(nrObiegu, ramkaOdp));
            else if (nrWersjiRozkazu == 1) return(aWykrywaniaAwarii1(nrObiegu, ramkaOdp));
            else return(0);
        }
        /// <summary>
        /// Decodes failure detection for one circuit: a flag byte, a 16-bit flow limit and a 4-byte
        /// no-flow section, always 7 bytes.
        /// </summary>
        int aWykrywaniaAwarii0(string nrObiegu, List<byte> ramkaOdp)
        {
            try
            {
                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie błędu odwrotnej różnicy temp " + nrObiegu;
                // Bit 0 turns reverse temperature difference detection on or off.
                p.iWartosc = ramkaOdp[indeks] & 1;
                p.sWartosc = p.iWartosc == 1 ? "tak" : "nie";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                // Set after the first entry, so rekord[indeksKonf] is the no-flow entry added
                // next.
                indeksKonf = rekord.Count();
                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie błędu braku przepływu " + nrObiegu;
                p.iWartosc = (ramkaOdp[indeks] & 6) >> 1;
                // Bits 1-2 value 2 is folded into 1, so both read as mean-value detection; a value
                // of 3 stays 3 but shows the same text.
                if (p.iWartosc == 2) p.iWartosc = 1;
                p.sWartosc = p.iWartosc == 0 ? "nie" : "tak, na podstawie wartości średniej";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                p = new parametrOdczytowy();
                p.nazwa = "Wykrywanie błędu maksymalnego przepływu " + nrObiegu;
                // Bits 3-4 give the maximum flow mode; a value of 3 leaves sWartosc unset.
                p.iWartosc = (ramkaOdp[indeks] & 24) >> 3;
                if (p.iWartosc == 0) p.sWartosc = "nieaktywne";
                else if (p.iWartosc == 1) p.sWartosc = "tak, na podstawie średniej wartości";
                else if (p.iWartosc == 2) p.sWartosc = "tak, na podstawie wartości chwilowej";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                p = new parametrOdczytowy();
                p.nazwa = "Rejestracja awarii " + nrObiegu;
                // Bit 7 is inverted: 0 means registration on.
                p.iWartosc = (ramkaOdp[indeks] & 128) >> 7;
                p.sWartosc = p.iWartosc == 0 ? "włączone" : "wyłączone";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                rekord.Add(p);
                // Moves from the flag byte to the flow limit.
                indeks++;
                // Registration was added last, so Count-2 is the maximum flow mode; the limit is
                // shown only when that mode is active.
                if (rekord[rekord.Count() - 2].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Wartość przepływu do błędu " + nrObiegu;
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // Flow is stored in tenths of m3/h; 125 becomes 12.5.
                    p.dWartosc = p.iWartosc * 0.1;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    p.jednostka = "m3/h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                }
                indeks += 2;
                // The time and dT fields are decoded only when no-flow detection is on; otherwise
                // their four bytes are skipped as one block.
                if (rekord[indeksKonf].iWartosc > 0)
                {
                    p = new parametrOdczytowy();
                    p.nazwa = "Czas do błędu braku przepływu " + nrObiegu;
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString();
                    p.jednostka = "h";
                    p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                    rekord.Add(p);
                    // Moves to the dT field, held in tenths of a degree like the flow limit.
                    indeks += 2;
                    p = new parametrOdczytowy();
                    p.nazwa = "Wartość dT do blędu braku przepływu " + nrObiegu;
                    p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.dWartosc = p.iWartosc * 0.1;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    p.jednostka = "C";
                    p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                    rekord.Add(p);
                    indeks += 2;
                }
                else indeks += 4;
            }
            catch (Exception e)
            {
                ostatniBlad = e.Message;
                return -1;
            }
            return 0;
        }
    }
}
