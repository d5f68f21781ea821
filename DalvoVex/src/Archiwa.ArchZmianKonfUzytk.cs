/*
 * Parses one user-configuration-change archive record from a response frame into the shared list
 * rekord, as named entries that each carry a numeric value and display text. The parsers share
 * instance fields: indeks is the read cursor, p is the entry being built, and dt and
 * jednostkiMnozniki hold values that later lines use. Each parser first reads a fixed header:
 * change number, timestamp, how the change was made, protection state and change kind. It then
 * switches on the change kind to read the fields of that change, passing work to helpers that read
 * at indeks and move it forward. Because of this the order of calls matters, since each helper
 * starts where the previous read stopped. analizArchZmianKonfUzytk0 also checks a CRC stored in
 * the frame, while analizArchZmianKonfUzytk1 parses the same layout without that check.
 */
using System.Collections.Generic;
using System;

namespace DalvoVex {
    public partial class Archiwa : IArchiwa {
        /// <summary>
        /// Returns 0 when the record is parsed and its CRC matches, and -1 when a counter-reset
        /// helper reports failure or the CRC differs. rekord is cleared at the start and refilled,
        /// so after a call it holds only this record's entries, including after a failure part way
        /// through.
        /// </summary>
        private int analizArchZmianKonfUzytk0(List<byte> ramkaOdp) {
            // The record begins two bytes past daneUzytkownikaStart, and the CRC check at the end
            // covers data from that same offset.
            indeks = daneUzytkownikaStart + 2;
            rekord.Clear();
            p = new parametrOdczytowy();
            p.nazwa = "Nr zmiany";
            // Four-byte little-endian read: bytes 0x10, 0x27, 0x00, 0x00 give 0x2710 = 10000. The
            // shifts are done in int, so a top byte of 0x80 or more gives a negative value.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            // Only the change number moves the cursor here, because the date and hour below both
            // decode the same four timestamp bytes.
            indeks += 4;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Data wystąpienia";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // czasObliczData turns the raw timestamp into the date text, and the integer itself is
            // kept in iWartosc.
            p.sWartosc = czasObliczData(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Godzina wystąpienia";
            // This reads the same four bytes as the date, but its text comes from the shared field
            // dt and not from this value, so it shows whatever time dt holds at this point.
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = dt.ToString("HH:mm");
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            // Moves past the shared timestamp, so indeks now points at the byte that says how the
            // change was made.
            indeks += 4;
            p = new parametrOdczytowy();
            p.nazwa = "Sposób wprowadzenia zmiany";
            // Value 3 and any value above 4 fall to the default text, and only 0, 1, 2 and 4 have
            // names.
            p.iWartosc = ramkaOdp[indeks++];
            switch(p.iWartosc) {
                case 0:
                    p.sWartosc = "moduł komunikacyjny 1.";
                    break;
                case 1:
                    p.sWartosc = "moduł komunikacyjny 2.";
                    break;
                case 2:
                    p.sWartosc = "optozłącze";
                    break;
                case 4:
                    p.sWartosc = "manualnie, z przelicznika";
                    break;
                default:
                    p.sWartosc = "nieznany";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Stan zabezpieczeń";
            // Only bits 5, 6 and 7 of this byte are decoded, and the lower five bits are ignored
            // in the text but kept in iWartosc.
            p.iWartosc = ramkaOdp[indeks++];
            p.sWartosc = "";
            // Each set bit appends its name and a separator. For example, 0xA0 builds "zworka
            // klienta, hasło/klucz serwisowy, ".
            if ((p.iWartosc & 0x20) > 0) p.sWartosc += "zworka klienta, ";
            if ((p.iWartosc & 0x40) > 0) p.sWartosc += "zworka legalizacyjna, ";
            if ((p.iWartosc & 0x80) > 0) p.sWartosc += "hasło/klucz serwisowy, ";
            // Removes the trailing ", ". When none of the three bits is set the text stays empty,
            // and the length test skips Remove, which would otherwise throw on an empty string.
            if (p.sWartosc.Length >= 2) p.sWartosc = p.sWartosc.Remove(p.sWartosc.Length - 2, 2);
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj zmiany";
            // The change kind picks both this label and, in the switch below, which fields follow.
            // Kinds 14/15 and 16/17 share a label and a parser.
            p.iWartosc = ramkaOdp[indeks++];
            switch (p.iWartosc) {
                case 1:
                    p.sWartosc = "Ustawienie RTC";
                    break;
                case 2:
                    p.sWartosc = "Zerowanie czasu pracy i pracy z błędem";
                    break;
                case 3:
                    p.sWartosc = "Nr sieciowy/ Nr klienta";
                    break;
                case 4:
                    p.sWartosc = "Konfiguracja wd1";
                    break;
                case 5:
                    p.sWartosc = "Konfiguracja wd2";
                    break;
                case 6:
                    p.sWartosc = "Konfiguracja wd3";
                    break;
                case 7:
                    p.sWartosc = "Konfiguracja wd4";
                    break;
                case 8:
                    p.sWartosc = "Wartość licznika wd1";
                    break;
                case 9:
                    p.sWartosc = "Wartość licznika wd2";
                    break;
                case 10:
                    p.sWartosc = "Wartość licznika wd3";
                    break;
                case 11:
                    p.sWartosc = "Wartość licznika wd4";
                    break;
                case 12:
                    p.sWartosc = "Konf. modułu komunikacyjnego 1";
                    break;
                case 13:
                    p.sWartosc = "Konf. modułu komunikacyjnego 2";
                    break;
                case 14:
                case 15:
                    p.sWartosc = "Rejestracja energii dodatk. lub taryf.";
                    break;
                case 16:
                case 17:
                    p.sWartosc = "Wykrywanie i rejestracja awarii";
                    break;
                case 18:
                    p.sWartosc = "Rozkład miejsca dla archiwów";
                    break;
                case 19:
                    p.sWartosc = "Okres zapisu danych do archiwów";
                    break;
                case 20:
                    p.sWartosc = "Zerowanie licznika trans. moduł 1";
                    break;
                case 21:
                    p.sWartosc = "Zerowanie licznika trans. moduł 2";
                    break;
                case 22:
                    p.sWartosc = "Zerowanie licznika trans. opto";
                    break;
                case 23:
                    p.sWartosc = "Zerowanie czasu pracy na baterii w pokrywie";
                    break;
                default:
                    p.sWartosc = "Nieznana";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            // The last entry in rekord is the change kind just added, so this switch dispatches on
            // that byte. Kinds outside 1 to 23 add no further entries but still reach the CRC
            // check.
            switch (rekord[rekord.Count - 1].iWartosc) {
                case 1:
                    p = new parametrOdczytowy();
                    p.nazwa = "Nowa data";
                    // The new RTC value is a four-byte little-endian count of seconds since
                    // 1970-01-01.
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // dt is set here before "Nowa godzina" formats it, so the date and hour
                    // entries show the same moment. For example, 90061 seconds gives 1970-01-02
                    // and 01:01, with no time-zone conversion.
                    dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(p.iWartosc);
                    p.sWartosc = dt.ToString("yyyy-MM-dd");
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    p = new parametrOdczytowy();
                    p.nazwa = "Nowa godzina";
                    // These are the same four bytes as "Nowa data", since indeks has not moved
                    // yet.
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = dt.ToString("HH:mm");
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    indeks += 4;
                    p = new parametrOdczytowy();
                    p.nazwa = "Auto zmiana czasu";
                    // Any value other than 1 is shown as switched off, including 0 and values
                    // above 1.
                    p.iWartosc = ramkaOdp[indeks++];
                    if (p.iWartosc == 1)
                        p.sWartosc = "włączona";
                    else
                        p.sWartosc = "wyłączona";
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    // Moves the cursor four more bytes past the auto-change flag without reading
                    // them.
                    indeks += 4;
                    break;
                case 2:
                    // This kind carries no extra fields, so rekord ends with the change kind
                    // entry.
                    break;
                case 3:
                    p = new parametrOdczytowy();
                    p.nazwa = "Adres sieciowy";
                    // The network address is one byte, 0 to 255.
                    p.iWartosc = ramkaOdp[indeks++];
                    p.sWartosc = p.iWartosc.ToString();
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    p = new parametrOdczytowy();
                    p.nazwa = "Nr klienta";
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // The customer number is shown as uppercase hex with no padding, so a raw
                    // value of 255 shows as "FF".
                    p.sWartosc = p.iWartosc.ToString("X");
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    indeks += 4;
                    // After the four customer-number bytes, nine more bytes in total are passed
                    // over before the LUMBUS address byte.
                    indeks += 5;
                    //lumbus address
                    p = new parametrOdczytowy();
                    p.nazwa = "Adres LUMBUS";
                    // The LUMBUS and MODBUS addresses are one byte each and are read one after the
                    // other.
                    p.iWartosc = ramkaOdp[indeks++];
                    p.sWartosc = p.iWartosc.ToString();
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    //modbus address
                    p = new parametrOdczytowy();
                    p.nazwa = "Adres MODBUS";
                    p.iWartosc = ramkaOdp[indeks++];
                    p.sWartosc = p.iWartosc.ToString();
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    break;
                case 4:
                    // Kinds 4 to 7 map to inputs wd1 to wd4. aWdx adds five entries and moves
                    // indeks by nine bytes (config byte, pulse constant, factory number).
                    aWdx("wd1", ramkaOdp);
                    break;
                case 5:
                    aWdx("wd2", ramkaOdp);
                    break;
                case 6:
                    aWdx("wd3", ramkaOdp);
                    break;
                case 7:
                    aWdx("wd4", ramkaOdp);
                    break;
                case 8:
                    // Kinds 8 to 11 map to the counter values of wd1 to wd4, and the label string
                    // is passed through unchanged.
                    aLicznikWdx("wd1", ramkaOdp);
                    break;
                case 9:
                    aLicznikWdx("wd2", ramkaOdp);
                    break;
                case 10:
                    aLicznikWdx("wd3", ramkaOdp);
                    break;
                case 11:
                    aLicznikWdx("wd4", ramkaOdp);
                    break;
                case 12:
                case 13:
                    // indeksTypuModulu is the entry count before aModulDodatkowy runs, so
                    // rekord[indeksTypuModulu - 1] is the change kind (12 or 13), and
                    // rekord[indeksTypuModulu] is the first entry that aModulDodatkowy adds. The
                    // module type tests below rely on that helper adding at least one entry first.
                    int indeksTypuModulu = rekord.Count;
                    // Kind 12 is parsed as module "1" and kind 13 as module "2", and only the
                    // label differs.
                    if (rekord[indeksTypuModulu - 1].iWartosc == 12)
                        aModulDodatkowy("1", ramkaOdp);
                    else
                        aModulDodatkowy("2", ramkaOdp);
                    // Module type 7 reads two analog output configurations. For other types the
                    // same 10 bytes are stepped over, so the reads after this one land on the same
                    // offsets for every type.
                    if (rekord[indeksTypuModulu].iWartosc == 7) {
                        aKonfWyjsciaAnal("1.", ramkaOdp);
                        aKonfWyjsciaAnal("2.", ramkaOdp);
                    }
                    else
                        indeks += 10;
                    // Types 5 and 8 read two pulse output configurations, and other types step
                    // over the 2 bytes those take.
                    if (rekord[indeksTypuModulu].iWartosc == 5 || rekord[indeksTypuModulu].iWartosc == 8) {
                        aKonfWyjsciaImp("1.", ramkaOdp);
                        aKonfWyjsciaImp("2.", ramkaOdp);
                    }
                    else
                        indeks += 2;
                    // Only types 6 and 8 read the two extra-input bytes, and other types move
                    // indeks no further here.
                    if (rekord[indeksTypuModulu].iWartosc == 6 || rekord[indeksTypuModulu].iWartosc == 8) {
                        p = new parametrOdczytowy();
                        p.nazwa = "Nr wejścia dodatkowego dla wejścia 1 modułu";
                        p.iWartosc = ramkaOdp[indeks++];
                        p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                        // Raw values 0 to 3 are zero-based and are shown as "Wejście 1" to
                        // "Wejście 4". For example, 2 becomes "Wejście 3".
                        switch (p.iWartosc) {
                            case 0:
                                p.sWartosc = "Wejście 1";
                                break;
                            case 1:
                                p.sWartosc = "Wejście 2";
                                break;
                            case 2:
                                p.sWartosc = "Wejście 3";
                                break;
                            case 3:
                                p.sWartosc = "Wejście 4";
                                break;
                            // 255 marks the extra input as not assigned, and any other unlisted
                            // value gets the generic unknown text.
                            case 255:
                                p.sWartosc = "Nie aktywne";
                                break;
                            default:
                                p.sWartosc = "Nieznana wartość";
                                break;
                        }
                        rekord.Add(p);
                        p = new parametrOdczytowy();
                        p.nazwa = "Nr wejścia dodatkowego dla wejścia 2 modułu";
                        // The second module input uses the same coding as the first, and reads the
                        // next byte.
                        p.iWartosc = ramkaOdp[indeks++];
                        p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                        switch (p.iWartosc) {
                            case 0:
                                p.sWartosc = "Wejście 1";
                                break;
                            case 1:
                                p.sWartosc = "Wejście 2";
                                break;
                            case 2:
                                p.sWartosc = "Wejście 3";
                                break;
                            case 3:
                                p.sWartosc = "Wejście 4";
                                break;
                            case 255:
                                p.sWartosc = "Nie aktywne";
                                break;
                            default:
                                p.sWartosc = "Nieznana wartość";
                                break;
                        }
                        rekord.Add(p);
                    }
                    break;
                case 14:
                case 15:
                    // Kinds 14 and 15 are both handled by the same helper without any argument
                    // telling them apart, so their entries look alike.
                    aUzytkownikObiegu(ramkaOdp);
                    break;
                case 16:
                case 17:
                    // Kinds 16 and 17 share this helper and pass an empty label prefix.
                    aWykrywaniaAwarii("", ramkaOdp);
                    break;
                case 18:
                    aPojemnoscArch(ramkaOdp);
                    break;
                case 19:
                    aCzasArch(ramkaOdp);
                    break;
                case 20:
                    // A nonzero result from the counter-reset helper ends the parse with -1
                    // straight away, so the CRC check below is not run for that record.
                    if (aZerowanieLicznika("Zerowanie licznika transmisji moduł 1", "B", ramkaOdp) != 0)
                        return -1;
                    break;
                case 21:
                    if (aZerowanieLicznika("Zerowanie licznika transmisji moduł 2", "B", ramkaOdp) != 0)
                        return -1;
                    break;
                case 22:
                    if (aZerowanieLicznika("Zerowanie licznika transmisji opto", "B", ramkaOdp) != 0)
                        return -1;
                    break;
                case 23:
                    if (aZerowanieLicznika("Zerowanie czasu pracy na baterii w pokrywie", "h", ramkaOdp) != 0)
                        return -1;
                    break;
            }
            //czesc wspolna
            k = (ramkaOdp[daneUzytkownikaStart + 50] << 8) + ramkaOdp[daneUzytkownikaStart + 49];
            // The CRC covers the 47 bytes from daneUzytkownikaStart + 2 to + 48, the same span the
            // parse started from. On a mismatch the entries already in rekord stay there, and only
            // ostatniBlad tells the caller what failed.
            if (k != CRC.crc16(ramkaOdp, daneUzytkownikaStart + 2, 47)) {
                ostatniBlad = "Błąd crc rekordu danych!";
                return -1;
            }
            // 0 tells the caller that rekord now holds a complete, CRC-checked record.
            return 0;
        }
       /// <summary>
       /// Parses the same record layout as analizArchZmianKonfUzytk0, with the same header, change
       /// kinds and helpers, but does no CRC check. It returns -1 only when a counter-reset helper
       /// fails, and 0 otherwise.
       /// </summary>
       private int analizArchZmianKonfUzytk1(List<byte> ramkaOdp) {
            // The start offset matches the other parser, so both read the same byte positions for
            // the same frame.
            indeks = daneUzytkownikaStart + 2;
            rekord.Clear();
            p = new parametrOdczytowy();
            p.nazwa = "Nr zmiany";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = p.iWartosc.ToString();
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            indeks += 4;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Data wystąpienia";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = czasObliczData(p.iWartosc);
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Godzina wystąpienia";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.sWartosc = dt.ToString("HH:mm");
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            indeks += 4;
            p = new parametrOdczytowy();
            p.nazwa = "Sposób wprowadzenia zmiany";
            p.iWartosc = ramkaOdp[indeks++];
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "moduł komunikacyjny 1.";
                    break;
                case 1:
                    p.sWartosc = "moduł komunikacyjny 2.";
                    break;
                case 2:
                    p.sWartosc = "optozłącze";
                    break;
                case 4:
                    p.sWartosc = "manualnie, z przelicznika";
                    break;
                default:
                    p.sWartosc = "nieznany";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Stan zabezpieczeń";
            p.iWartosc = ramkaOdp[indeks++];
            p.sWartosc = "";
            if ((p.iWartosc & 0x20) > 0) p.sWartosc += "zworka klienta, ";
            if ((p.iWartosc & 0x40) > 0) p.sWartosc += "zworka legalizacyjna, ";
            if ((p.iWartosc & 0x80) > 0) p.sWartosc += "hasło/klucz serwisowy, ";
            if (p.sWartosc.Length >= 2) p.sWartosc = p.sWartosc.Remove(p.sWartosc.Length - 2, 2);
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj zmiany";
            p.iWartosc = ramkaOdp[indeks++];
            switch (p.iWartosc) {
                case 1:
                    p.sWartosc = "Ustawienie RTC";
                    break;
                case 2:
                    p.sWartosc = "Zerowanie czasu pracy i pracy z błędem";
                    break;
                case 3:
                    p.sWartosc = "Nr sieciowy/ Nr klienta";
                    break;
                case 4:
                    p.sWartosc = "Konfiguracja wd1";
                    break;
                case 5:
                    p.sWartosc = "Konfiguracja wd2";
                    break;
                case 6:
                    p.sWartosc = "Konfiguracja wd3";
                    break;
                case 7:
                    p.sWartosc = "Konfiguracja wd4";
                    break;
                case 8:
                    p.sWartosc = "Wartość licznika wd1";
                    break;
                case 9:
                    p.sWartosc = "Wartość licznika wd2";
                    break;
                case 10:
                    p.sWartosc = "Wartość licznika wd3";
                    break;
                case 11:
                    p.sWartosc = "Wartość licznika wd4";
                    break;
                case 12:
                    p.sWartosc = "Konf. modułu komunikacyjnego 1";
                    break;
                case 13:
                    p.sWartosc = "Konf. modułu komunikacyjnego 2";
                    break;
                case 14:
                case 15:
                    p.sWartosc = "Rejestracja energii dodatk. lub taryf.";
                    break;
                case 16:
                case 17:
                    p.sWartosc = "Wykrywanie i rejestracja awarii";
                    break;
                case 18:
                    p.sWartosc = "Rozkład miejsca dla archiwów";
                    break;
                case 19:
                    p.sWartosc = "Okres zapisu danych do archiwów";
                    break;
                case 20:
                    p.sWartosc = "Zerowanie licznika trans. moduł 1";
                    break;
                case 21:
                    p.sWartosc = "Zerowanie licznika trans. moduł 2";
                    break;
                case 22:
                    p.sWartosc = "Zerowanie licznika trans. opto";
                    break;
                case 23:
                    p.sWartosc = "Zerowanie czasu pracy na baterii w pokrywie";
                    break;
                default:
                    p.sWartosc = "Nieznana";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
            rekord.Add(p);
            // Dispatches on the change kind byte just stored, in the same way as the CRC-checked
            // parser, so any layout change has to be made in both switches.
            switch (rekord[rekord.Count - 1].iWartosc) {
                case 1:
                    p = new parametrOdczytowy();
                    p.nazwa = "Nowa data";
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    // dt is assigned before the "Nowa godzina" entry formats it, so both entries
                    // describe the same number of seconds since 1970.
                    dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(p.iWartosc);
                    p.sWartosc = dt.ToString("yyyy-MM-dd");
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    p = new parametrOdczytowy();
                    p.nazwa = "Nowa godzina";
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = dt.ToString("HH:mm");
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    indeks += 4;
                    p = new parametrOdczytowy();
                    p.nazwa = "Auto zmiana czasu";
                    p.iWartosc = ramkaOdp[indeks++];
                    if (p.iWartosc == 1)
                        p.sWartosc = "włączona";
                    else
                        p.sWartosc = "wyłączona";
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    // Passes over four bytes after the auto-change flag, the same as the other
                    // parser.
                    indeks += 4;
                    break;
                case 2:
                    break;
                case 3:
                    p = new parametrOdczytowy();
                    p.nazwa = "Adres sieciowy";
                    p.iWartosc = ramkaOdp[indeks++];
                    p.sWartosc = p.iWartosc.ToString();
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    p = new parametrOdczytowy();
                    p.nazwa = "Nr klienta";
                    p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                    p.sWartosc = p.iWartosc.ToString("X");
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    indeks += 4;
                    // Nine bytes in total follow the customer number before the LUMBUS address
                    // byte.
                    indeks += 5;
                    //lumbus address
                    p = new parametrOdczytowy();
                    p.nazwa = "Adres LUMBUS";
                    p.iWartosc = ramkaOdp[indeks++];
                    p.sWartosc = p.iWartosc.ToString();
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    //modbus address
                    p = new parametrOdczytowy();
                    p.nazwa = "Adres MODBUS";
                    p.iWartosc = ramkaOdp[indeks++];
                    p.sWartosc = p.iWartosc.ToString();
                    p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                    rekord.Add(p);
                    break;
                case 4:
                    aWdx("wd1", ramkaOdp);
                    break;
                case 5:
                    aWdx("wd2", ramkaOdp);
                    break;
                case 6:
                    aWdx("wd3", ramkaOdp);
                    break;
                case 7:
                    aWdx("wd4", ramkaOdp);
                    break;
                case 8:
                    aLicznikWdx("wd1", ramkaOdp);
                    break;
                case 9:
                    aLicznikWdx("wd2", ramkaOdp);
                    break;
                case 10:
                    aLicznikWdx("wd3", ramkaOdp);
                    break;
                case 11:
                    aLicznikWdx("wd4", ramkaOdp);
                    break;
                case 12:
                case 13:
                    // rekord[indeksTypuModulu - 1] is the change kind and rekord[indeksTypuModulu]
                    // is the module type added by aModulDodatkowy. Unused analog (10 bytes) and
                    // pulse (2 bytes) blocks are skipped to keep alignment.
                    int indeksTypuModulu = rekord.Count;
                    if (rekord[indeksTypuModulu - 1].iWartosc == 12)
                        aModulDodatkowy("1", ramkaOdp);
                    else
                        aModulDodatkowy("2", ramkaOdp);
                    if (rekord[indeksTypuModulu].iWartosc == 7) {
                        aKonfWyjsciaAnal("1.", ramkaOdp);
                        aKonfWyjsciaAnal("2.", ramkaOdp);
                    }
                    else
                        indeks += 10;
                    if (rekord[indeksTypuModulu].iWartosc == 5 || rekord[indeksTypuModulu].iWartosc == 8) {
                        aKonfWyjsciaImp("1.", ramkaOdp);
                        aKonfWyjsciaImp("2.", ramkaOdp);
                    }
                    else
                        indeks += 2;
                    // The extra-input bytes are read only for module types 6 and 8.
                    if (rekord[indeksTypuModulu].iWartosc == 6 || rekord[indeksTypuModulu].iWartosc == 8) {
                        p = new parametrOdczytowy();
                        p.nazwa = "Nr wejścia dodatkowego dla wejścia 1 modułu";
                        p.iWartosc = ramkaOdp[indeks++];
                        p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                        switch (p.iWartosc) {
                            case 0:
                                p.sWartosc = "Wejście 1";
                                break;
                            case 1:
                                p.sWartosc = "Wejście 2";
                                break;
                            case 2:
                                p.sWartosc = "Wejście 3";
                                break;
                            case 3:
                                p.sWartosc = "Wejście 4";
                                break;
                            case 255:
                                p.sWartosc = "Nie aktywne";
                                break;
                            default:
                                p.sWartosc = "Nieznana wartość";
                                break;
                        }
                        rekord.Add(p);
                        p = new parametrOdczytowy();
                        p.nazwa = "Nr wejścia dodatkowego dla wejścia 2 modułu";
                        p.iWartosc = ramkaOdp[indeks++];
                        p.typWartosci = parametrOdczytowy.TypWartosci.ttLiczbaNAdSzerokosc;
                        switch (p.iWartosc) {
                            case 0:
                                p.sWartosc = "Wejście 1";
                                break;
                            case 1:
                                p.sWartosc = "Wejście 2";
                                break;
                            case 2:
                                p.sWartosc = "Wejście 3";
                                break;
                            case 3:
                                p.sWartosc = "Wejście 4";
                                break;
                            case 255:
                                p.sWartosc = "Nie aktywne";
                                break;
                            default:
                                p.sWartosc = "Nieznana wartość";
                                break;
                        }
                        rekord.Add(p);
                    }
                    break;
                case 14:
                case 15:
                    aUzytkownikObiegu(ramkaOdp);
                    break;
                case 16:
                case 17:
                    aWykrywaniaAwarii("", ramkaOdp);
                    break;
                case 18:
                    aPojemnoscArch(ramkaOdp);
                    break;
                case 19:
                    aCzasArch(ramkaOdp);
                    break;
                // A failing counter-reset helper makes this parser return -1 as well, with the
                // partial entries left in rekord.
                case 20:
                    if (aZerowanieLicznika("Zerowanie licznika transmisji moduł 1", "B", ramkaOdp) != 0)
                        return -1;
                    break;
                case 21:
                    if (aZerowanieLicznika("Zerowanie licznika transmisji moduł 2", "B", ramkaOdp) != 0)
                        return -1;
                    break;
                case 22:
                    if (aZerowanieLicznika("Zerowanie licznika transmisji opto", "B", ramkaOdp) != 0)
                        return -1;
                    break;
                case 23:
                    if (aZerowanieLicznika("Zerowanie czasu pracy na baterii w pokrywie", "h", ramkaOdp) != 0)
                        return -1;
                    break;
            }
            // With no CRC to check, reaching this point always gives 0, whatever the change kind
            // was.
            return 0;
        }
        /// <summary>
        /// Reads one input's configuration, pulse constant and factory number, starting at indeks,
        /// and leaves indeks nine bytes further on.
        /// </summary>
        private void aWdx(string wdx, List<byte> ramkaOdp) {
            // This adds three entries: input type, pulse unit and counter resolution. The unit
            // entry is the one the pulse-constant code below looks back to.
            aKonfiguracjaWejscia(wdx, ramkaOdp);
            p = new parametrOdczytowy();
            p.nazwa = "Stała impulsu " + wdx;
            // The raw pulse constant is a four-byte little-endian integer, and it is scaled below
            // according to the unit.
            p.dWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // After the three configuration entries, Count - 2 points at the pulse-unit entry, so
            // the constant takes the unit's text as its unit.
            p.jednostka = rekord[rekord.Count - 2].sWartosc;
            // Units 0 (dm / imp) and 2 (imp / kWh) hold tenths, so a raw value of 25 becomes 2.5
            // shown with one decimal. Unit 3 matches no case, so sWartosc is left unset while
            // dWartosc keeps the raw number.
            switch (rekord[rekord.Count - 2].iWartosc) {
                case 0:
                case 2:
                    p.dWartosc /= 10;
                    p.sWartosc = p.dWartosc.ToString("f1");
                    break;
                // Unit 1 (imp / dm) holds thousandths, so a raw value of 1500 becomes 1.5 shown as
                // "1.500", with the decimal separator taken from the current culture.
                case 1:
                    p.dWartosc /= 1000;
                    p.sWartosc = p.dWartosc.ToString("f3");
                    break;
            }
            rekord.Add(p);
            indeks += 4;
            p = new parametrOdczytowy();
            p.nazwa = "Nr fabryczny " + wdx;
            // The factory number is printed as hex, most significant byte first, with two
            // lowercase digits per byte. For example, bytes 78 56 34 12 give "12345678".
            p.sWartosc = ramkaOdp[indeks + 3].ToString("x2") + ramkaOdp[indeks + 2].ToString("x2") + ramkaOdp[indeks + 1].ToString("x2") + ramkaOdp[indeks].ToString("x2");
            rekord.Add(p);
            // Moves past the factory number, so indeks now points at the byte just after this
            // input's block.
            indeks += 4;
        }
        /// <summary>
        /// Decodes one configuration byte into three bit fields: bits 0-2 are the input type, bits
        /// 3-4 the pulse unit, and bits 5-6 the counter resolution. Bit 7 is not used here.
        /// </summary>
        private void aKonfiguracjaWejscia(string wdx, List<byte> ramkaOdp) {
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj wejścia " + wdx;
            // Types 6 and 7 fit in three bits but have no case below, so their entry keeps no
            // text.
            p.iWartosc = (ramkaOdp[indeks] & 7);
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "Nieaktywne";
                    break;
                case 1:
                    p.sWartosc = "Impulsowe";
                    break;
                case 2:
                    p.sWartosc = "Alarmowe";
                    break;
                case 3:
                    p.sWartosc = "Przetwornik przepływu 2";
                    break;
                case 4:
                    p.sWartosc = "Komunikacja z przetwornikiem 1";
                    break;
                case 5:
                    p.sWartosc = "Komunikacja z przetwornikiem 2";
                    break;
            }
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Jednostka impulsów " + wdx;
            // For example, the byte 0x51 gives type 1 (Impulsowe), unit (0x51 & 0x18) >> 3 = 2
            // (imp / kWh) and resolution (0x51 & 0x60) >> 5 = 2. A unit value of 3 has no text.
            p.iWartosc = (ramkaOdp[indeks] & 0x18) >> 3;
            switch (p.iWartosc) {
                case 0:
                    p.sWartosc = "dm / imp";
                    break;
                case 1:
                    p.sWartosc = "imp / dm";
                    break;
                case 2:
                    p.sWartosc = "imp / kWh";
                    break;
            }
            rekord.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Rozdzielczość licznika " + wdx;
            // The resolution is read from the same byte before indeks moves, so all three fields
            // come from one byte.
            p.iWartosc = (ramkaOdp[indeks] & 0x60) >> 5;
            // The last entry is the pulse unit just added. Units 0 and 1 count volume, which gives
            // m3 steps, while 2 and 3 count energy, which gives kWh or MWh steps.
            if (rekord[rekord.Count - 1].iWartosc < 2) {
                switch (p.iWartosc) {
                    case 0:
                        p.sWartosc = "0,001 m3; 0,1 kWh";
                        p.dWartosc = 0.001;
                        // jednostkiMnozniki.wdxZaokraglenie is shared state holding the format
                        // string for counter values at this resolution. Each call overwrites it,
                        // so the last input parsed decides its value.
                        jednostkiMnozniki.wdxZaokraglenie = "f3";
                        break;
                    case 1:
                        p.sWartosc = "0,01 m3; 1 kWh";
                        p.dWartosc = 0.01;
                        jednostkiMnozniki.wdxZaokraglenie = "f2";
                        break;
                    case 2:
                        p.sWartosc = "0,1 m3; 0,01 MWh";
                        p.dWartosc = 0.1;
                        jednostkiMnozniki.wdxZaokraglenie = "f1";
                        break;
                    case 3:
                        p.sWartosc = "1 m3; 0,1 MWh";
                        p.dWartosc = 1;
                        jednostkiMnozniki.wdxZaokraglenie = "f0";
                        break;
                }
                // Every volume resolution is given m3 as its unit, even though the text also lists
                // the energy equivalent.
                p.jednostka = "m3";
            } else {
                // For energy units the same two bits pick kWh or MWh steps. In the 0x51 example,
                // resolution 2 gives 0.01 MWh with format "f2".
                switch (p.iWartosc) {
                    case 0:
                        p.sWartosc = "0,001 m3; 0,1 kWh";
                        // Resolution 0 means 0.1 kWh per step, so it uses one decimal place.
                        p.dWartosc = 0.1;
                        p.jednostka = "kWh";
                        jednostkiMnozniki.wdxZaokraglenie = "f1";
                        break;
                    case 1:
                        p.sWartosc = "0,01 m3; 1 kWh";
                        p.dWartosc = 1;
                        p.jednostka = "kWh";
                        jednostkiMnozniki.wdxZaokraglenie = "f0";
                        break;
                    case 2:
                        p.sWartosc = "0,1 m3; 0,01 MWh";
                        p.dWartosc = 0.01;
                        p.jednostka = "MWh";
                        jednostkiMnozniki.wdxZaokraglenie = "f2";
                        break;
                    case 3:
                        p.sWartosc = "1 m3; 0,1 MWh";
                        p.dWartosc = 0.1;
                        p.jednostka = "MWh";
                        jednostkiMnozniki.wdxZaokraglenie = "f1";
                        break;
                }
            }
            // The resolution entry goes last, after the type and unit entries, which is the order
            // aWdx relies on when it looks back two entries.
            rekord.Add(p);
            // All three fields come from this one byte, so the cursor moves by just one, leaving
            // indeks at the pulse constant for aWdx.
            indeks++;
        }
    }
}
