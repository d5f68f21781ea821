/*
 * Parses response frames from the gas volume converter. analizaWspolnaRamki runs first on every
 * frame: it checks the header, the address, both CRCs and the command byte, decrypts the user data
 * when the frame is flagged, and stores daneUzytkownikaStart, daneDlugosc, the error code and
 * nrWersjiRozkazu in shared fields. The other methods then read fields at fixed offsets from
 * daneUzytkownikaStart and advance the shared indeks cursor, so they are only correct after a
 * successful common analysis of the same frame. Failures return a negative code and leave a
 * message in ostatniBlad.
 */
using System;
using System.Collections.Generic;

namespace DalvoVex {
    /// <summary>
    /// Klasa obsługująca archiwum przelicznika gazu wg protokołu Fanu
    /// </summary>
    public partial class Archiwa : IArchiwa {
        /// <summary>
        /// Analiza wspolna ramki
        /// </summary>
        /// <param name="ramkaOdp">kolekcja zawierajaca ramke odpowiedzi</param>
        /// <returns></returns>
        private int analizaWspolnaRamki(List<byte> ramkaOdp) {
            // Return codes: -1 empty or unknown header, -3 header CRC, -4 addressing mismatch,
            // -5/-6/-7 address mismatch, -8 data CRC, -2 wrong command byte. A result of 0 does
            // not mean the device reported success, because the status code only lands in
            // kodBleduWartosc.
            ostatniBlad = "AnalizaWspolna():\n";
            if (ramkaOdp.Count == 0) {
                ostatniBlad += jezyki.brakOdpowiedzi;
                return -1;
            }
            // Bits 4-5 of the control byte give the addressing kind (0x00 broadcast, 0x10 primary,
            // 0x20 or 0x30 secondary). Bits 1-3 give the command width, and only 2 and 4 are
            // accepted. Together they fix where the length field sits and where user data starts.
            bajt = (Byte)(ramkaOdp[1] & 0x30);
            if (bajt == 0x10 && (ramkaOdp[1] & 0x0E) == 0x02) {//adresowanie pierwotne i 2-bajtowy rozkaz
                daneUzytkownikaStart = 5;
                daneDlugosc = ramkaOdp[3];
            }
            else if (bajt == 0x10 && (ramkaOdp[1] & 0x0E) == 0x04) {//adresowanie pierwotne i 4-bajtowy rozkaz
                daneUzytkownikaStart = 6;
                // The 16-bit length is little-endian. For example, bytes 3 = 0x10 and 4 = 0x01
                // give 0x0110 = 272.
                daneDlugosc = (ramkaOdp[3] + (ramkaOdp[4] << 8));
            }
            else if (bajt == 0x00 && (ramkaOdp[1] & 0x0E) == 0x02) {//adresowanie rozgłoszeniowe i 2-bajtowy rozkaz
                daneUzytkownikaStart = 4;
                daneDlugosc = ramkaOdp[2];
            }
            else if (bajt == 0x00 && (ramkaOdp[1] & 0x0E) == 0x04) {//adresowanie rozgłoszeniowe i 4-bajtowy rozkaz
                daneUzytkownikaStart = 5;
                daneDlugosc = ramkaOdp[2] + (ramkaOdp[3] << 8);
            }
            else if (bajt > 0x10 && (ramkaOdp[1] & 0x0E) == 0x02) {//adresowanie wtórne i rozkaz 2-bajtowy
                daneUzytkownikaStart = 8;
                daneDlugosc = ramkaOdp[6];
            }
            else if (bajt > 0x10 && (ramkaOdp[1] & 0x0E) == 0x04) {//adresowanie wtórne i rozkaz 4-bajtowy
                daneUzytkownikaStart = 9;
                daneDlugosc = ramkaOdp[6] + (ramkaOdp[7] << 8);
            }
            else {
                ostatniBlad += "Niepoprawne dane w polu informacyjnym w ramce odpowiedzi";
                return -1;
            }
            // The header CRC byte sits just before the user data. It is computed from byte 1 with
            // length daneUzytkownikaStart - 2; for a primary 2-byte frame (start 5) that is bytes
            // 1-3, checked against byte 4.
            if (ramkaOdp[(daneUzytkownikaStart - 1)] != CRC.crc8(ramkaOdp.ToArray(), 1, daneUzytkownikaStart - 2)) {
                ostatniBlad += "Błąd CRC naglowka";
                return -3;
            }
            Byte rodzajAdresowania = (Byte)(bajt >> 4);
            // The response must use the same addressing kind as the request held in ramka, so a
            // reply meant for a different addressing mode is rejected before any data is read.
            if (ramka.Adresowanie != rodzajAdresowania) {
                ostatniBlad += "Błąd rodzaju adresowania nagłówka";
                return -4;
            }
            switch (rodzajAdresowania) {
                case 0x00:
                    if (ramka.Adres[0] != 0) {
                        ostatniBlad += "Błąd adresu rozgłoszenia";
                        return -7;
                    }
                    break;
                case 0x01:
                    if (ramka.Adres[0] != ramkaOdp[2]) {
                        ostatniBlad += "Błąd adresu pierwotnego";
                        return -5;
                    }
                    break;
                case 0x02:
                case 0x03:
                    // The secondary address is kept in ramka.Adres in the reverse byte order of
                    // the frame: Adres[3] is compared with frame byte 2 and Adres[0] with frame
                    // byte 5.
                    if (ramka.Adres[3] != ramkaOdp[2] ||
                        ramka.Adres[2] != ramkaOdp[3] ||
                        ramka.Adres[1] != ramkaOdp[4] ||
                        ramka.Adres[0] != ramkaOdp[5]) {
                        ostatniBlad += "Błąd adresu wtórnego";
                        return -6;
                    }
                    break;
            }
            // The data CRC follows the last user-data byte and is checked before any decryption,
            // so it is computed over the bytes exactly as received.
            if (ramkaOdp[daneUzytkownikaStart + daneDlugosc] != CRC.crc8(ramkaOdp.ToArray(), daneUzytkownikaStart, daneDlugosc)) {
                ostatniBlad += "Błąd CRC danych użytkownika";
                return -8;
            }
            // Bit 6 of the control byte marks encrypted user data. The command and status bytes
            // stay readable and become the first two key bytes. The other 14 key bytes come from a
            // fixed formula, so each command/status pair yields its own key.
            if ((ramkaOdp[1] & 0x40) > 0) {
                Byte[] klucz = new byte[16];
                klucz[0] = ramkaOdp[daneUzytkownikaStart];
                klucz[1] = ramkaOdp[daneUzytkownikaStart + 1];
                for (int i = 2; i < 16; i++)
                    klucz[i] = (Byte)(0xC7 - (i * 3));
                List<byte> r = new List<byte>(ramkaOdp);
                // The trailer (data CRC and end mark) is cut off first. Then the header and the two
                // clear bytes are removed, leaving only the encrypted block.
                r.RemoveRange((ramkaOdp.Count - 2), 2);
                // What remains are the bytes from daneUzytkownikaStart + 2 up to, but not
                // including, the last two bytes of the frame.
                r.RemoveRange(0, daneUzytkownikaStart + 2);
                byte[] dane = r.ToArray();
                byte[] dane_szyfrowane = new byte[dane.Length];
                apVmpc vmpc = new apVmpc();
                byte[] stala = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                // The cipher state is built fresh for every frame from the key, so no keystream
                // carries over between responses.
                vmpc.setupKSA(stala, klucz);
                vmpc.crypt(dane, ref dane_szyfrowane, (short)dane.Length);
                // The output is written back into ramkaOdp starting at daneUzytkownikaStart, so
                // the command check and the status parsing below read these bytes.
                for (int i = 0; i < dane_szyfrowane.Length; i++) {
                    ramkaOdp[daneUzytkownikaStart + i] = dane_szyfrowane[i];
                }
            }
            // This check is the only one that replaces ostatniBlad instead of appending to the
            // "AnalizaWspolna()" prefix.
            if (ramkaOdp[daneUzytkownikaStart] != ramka.Rozkaz) {
                ostatniBlad = "Niepoprawny bajt rozkazowy";
                return -2;
            }
            indeks = daneUzytkownikaStart + 1;
            // The status byte follows the command byte. Its low nibble is the device error code
            // and its high nibble the command version. For example, 0x13 gives code 3
            // ("Nieprawidłowe dane wejściowe") and version 1.
            kodBleduWartosc = (ramkaOdp[indeks] & 0xF);
            switch (kodBleduWartosc) {
                case 0x0:
                    kodBleduOpis = "Brak błędu";
                    break;
                case 0x1:
                    kodBleduOpis = "Brak uprawnień do funkcji rozkazu";
                    break;
                case 0x2:
                    kodBleduOpis = "Błąd zapisu do pamięci FLASH";
                    break;
                case 0x3:
                    kodBleduOpis = "Nieprawidłowe dane wejściowe";
                    break;
                case 0x4:
                    kodBleduOpis = "Wykonano tylko część możliwą dla użytkownika (częściowy sukces)";
                    break;
                case 0x5:
                    kodBleduOpis = "Brak danych";
                    break;
                case 0x6:
                    kodBleduOpis = "Błąd CRC rekordu";
                    break;
                case 0x7:
                    kodBleduOpis = "Błąd zapis zablokowany (błąd baterii etc.)";
                    break;
                default:
                    kodBleduOpis = "Nieznany kod błędu";
                    break;
            }
            // The full status byte is passed on, and only its upper nibble is kept as the version
            // that later selects the record layout in analizArchCykl.
            UstawWersjeRozkazu(ramkaOdp[indeks]);
            return 0;
        }
        /// <summary>
        /// Ustawienie wersji rozkazu
        /// </summary>
        /// <param name="wartosc">numer wersji rozkazu</param>
        private void UstawWersjeRozkazu(int wartosc) {
            // For a status byte 0x25 the shift gives version 2.
            try { nrWersjiRozkazu = wartosc >> 4; }
            catch { nrWersjiRozkazu = 0; }
        }

        /// <summary>
        /// Analiza maksymalnej ilości rekordów archiwum
        /// </summary>
        /// <param name="ramkaOdp">ramka odpowiedzi</param>
        /// <returns></returns>
        private int analizaMaksIlosciRekordowArchiwum(List<byte> ramkaOdp) {
            try {
                tablicaIntOdczyt = new int[11];
                // The eleven counters follow the command and status bytes as consecutive 16-bit
                // little-endian values, taking 22 bytes from daneUzytkownikaStart + 2.
                indeks = daneUzytkownikaStart + 2;
                // Each line reads the low byte and then the high byte, advancing indeks twice. For
                // bytes 0xE8, 0x03 the value is 1000.
                tablicaIntOdczyt[0] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[1] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[2] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[3] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[4] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[5] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[6] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[7] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[8] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[9] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                tablicaIntOdczyt[10] = ramkaOdp[indeks++] + (ramkaOdp[indeks++] << 8);
                // The target fields are assigned only after all eleven reads succeed. A frame that
                // is too short throws in the reads above, returns -1 and leaves the earlier maxima
                // unchanged.
                maksIloscRekordowArchiwum.ZmianKonfMetrologicznej = tablicaIntOdczyt[0];
                maksIloscRekordowArchiwum.ZmianKonfUzytkownika = tablicaIntOdczyt[1];
                maksIloscRekordowArchiwum.Awarii = tablicaIntOdczyt[2];
                maksIloscRekordowArchiwum.Zdarzen = tablicaIntOdczyt[3];
                maksIloscRekordowArchiwum.Rozliczeniowego = tablicaIntOdczyt[4];
                maksIloscRekordowArchiwum.Rocznego = tablicaIntOdczyt[5];
                maksIloscRekordowArchiwum.Miesiecznego = tablicaIntOdczyt[6];
                maksIloscRekordowArchiwum.Dobowego = tablicaIntOdczyt[7];
                maksIloscRekordowArchiwum.Godzinnego = tablicaIntOdczyt[8];
                maksIloscRekordowArchiwum.ZmiennyOkres = tablicaIntOdczyt[9];
                maksIloscRekordowArchiwum.Taryfowego = tablicaIntOdczyt[10];
            }
            catch (Exception ex) {
                ostatniBlad = ex.Message;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Analizuje pojemność poszczególnych archiwów
        /// </summary>
        /// <param name="ramkaOdp">Kolekcja bajtów odpowiedzi</param>
        /// <param name="typArchiwum">rodzaj archiwum</param>
        /// <returns></returns>
        private int analizaPojemnosciArchiwow(List<byte> ramkaOdp, byte typArchiwum) {
            // The masks start 18 bytes into the user data as five 4-byte little-endian words, in
            // the order minute, hour, day, month, year. Each case skips 4 bytes per word before
            // it; for Dobowe the word is at daneUzytkownikaStart + 26 to + 29.
            indeks = daneUzytkownikaStart + 18;
            try {
                switch (typArchiwum) {
                    case (byte)ArchiwaTyp.Minutowe:
                        // When the top byte is 0x80 or higher, the << 24 shift gives a negative
                        // int.
                        maska.UstawMaske((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], ArchiwaTyp.Minutowe);
                        break;
                    case (byte)ArchiwaTyp.Godzinne:
                        indeks += 4;
                        maska.UstawMaske((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], ArchiwaTyp.Godzinne);
                        break;
                    case (byte)ArchiwaTyp.Dobowe:
                        indeks += 8;
                        maska.UstawMaske((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], ArchiwaTyp.Dobowe);
                        break;
                    case (byte)ArchiwaTyp.Miesieczne:
                        indeks += 12;
                        maska.UstawMaske((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], ArchiwaTyp.Miesieczne);
                        break;
                    case (byte)ArchiwaTyp.Roczne:
                        indeks += 16;
                        maska.UstawMaske((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], ArchiwaTyp.Roczne);
                        break;
                    case (byte)ArchiwaTyp.Rozliczeniowe:
                        // The settlement archive has no word in the frame and always gets the
                        // constant mask 31.
                        maska.UstawMaske(31, ArchiwaTyp.Rozliczeniowe);
                        break;
                    // Any other archive type leaves the masks untouched and still returns 0.
                    default:
                        break;
                }
            }
            catch (Exception ex) {
                ostatniBlad = ex.Message;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Analiza przmeliczników ilości obiegu
        /// </summary>
        /// <param name="ramkaOdp">ramka odpowiedzi</param>
        /// <returns></returns>
        private int analizaMetrologiiObiegu(List<byte> ramkaOdp) {
            indeks = daneUzytkownikaStart + 2;
            // The first argument is the byte at daneUzytkownikaStart + 3. The second is bits 3-4
            // of the next byte, giving 0-3; for example, 0x18 gives 3.
            jednostkiMnozniki.obliczJednostkiMnozniki(ramkaOdp[indeks + 1], (byte)((ramkaOdp[indeks + 2] & 0x18) >> 3));
            return 0;
        }

        private int analizArchCykl(List<byte> ramkaOdp) {
            indeks = daneUzytkownikaStart + 2;
            // sekcjaPoczatkowa fills the common fields and moves indeks past them. The
            // version-specific routine then continues from there, and any other version skips the
            // flow data entirely.
            if (sekcjaPoczatkowa(ramkaOdp) < 0) return -1;
            if (nrWersjiRozkazu == 0) {
                if (daneObiegu0(ramkaOdp) < 0) return -2;
            }
            else if (nrWersjiRozkazu == 1) {
                if (daneObiegu1(ramkaOdp) < 0) return -2;
            }
            //dalsza analiza
            if (nrWersjiRozkazu == 0) {
                // Only version-0 records carry a CRC-16. It covers every byte from
                // daneUzytkownikaStart + 2 up to the current indeks, and the stored value that
                // follows is low byte first.
                j = CRC.crc16(ramkaOdp, daneUzytkownikaStart + 2, (indeks - (daneUzytkownikaStart + 2)));
                if (j != ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks])) {
                    ostatniBlad = "Błąd CRC-16 rekordu";
                    return -4;
                }
            }
            return 0;
        }
        private int sekcjaPoczatkowa(List<byte> ramkaOdp) {
            try {
                // The record is rebuilt from scratch for each frame, so a failure partway through
                // leaves rekord holding only the fields added so far.
                rekord.Clear();
                //1
                p = new parametrOdczytowy();
                p.nazwa = "Nr rekordu";
                // All 32-bit fields here are little-endian, and the record number starts right
                // after the command and status bytes.
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.typWartosci = parametrOdczytowy.TypWartosci.ChwilowaDlaOdczytuArchiwum;
                rekord.Add(p);
                indeks += 4;
                //2
                p = new parametrOdczytowy();
                p.nazwa = "Data rejestracji";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                // The timestamp counts seconds from 1970-01-01 00:00. For example, 86400 gives
                // 1970-01-02 00:00.
                dt = (new DateTime(1970, 1, 1, 0, 0, 0)).AddSeconds(p.iWartosc);
                p.Wartosc = dt;
                p.sWartosc = dt.ToShortDateString();
                p.typWartosci = parametrOdczytowy.TypWartosci.ChwilowaDlaOdczytuArchiwum;
                rekord.Add(p);
                //3
                p = new parametrOdczytowy();
                // The time entry reuses the same four bytes and the same dt as the date entry, so
                // indeks is advanced only once after both.
                p.nazwa = "Godzina rejestracji";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.sWartosc = dt.ToShortTimeString();
                p.typWartosci = parametrOdczytowy.TypWartosci.ChwilowaDlaOdczytuArchiwum;
                rekord.Add(p);
                indeks += 4;
                //4
                p = new parametrOdczytowy();
                p.nazwa = "Czas pracy przelicznika";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.sWartosc = p.iWartosc.ToString();
                p.jednostka = "h";
                p.typWartosci = parametrOdczytowy.TypWartosci.ChwilowaDlaOdczytuArchiwum;
                rekord.Add(p);
                indeks += 4;
                //5-8
                j = indeks;
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Licznik dodatkowy 1.";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                aWartoscWdx(ramkaOdp[j++], p);
                rekord.Add(p);
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Licznik dodatkowy 2.";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                aWartoscWdx(ramkaOdp[j++], p);
                rekord.Add(p);
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Licznik dodatkowy 3.";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                aWartoscWdx(ramkaOdp[j++], p);
                rekord.Add(p);
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Licznik dodatkowy 4.";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                aWartoscWdx(ramkaOdp[j++], p);
                rekord.Add(p);
                // With daneUzytkownikaStart = s, the fields span s+2 to s+33, and indeks now
                // points at s+34, where the flow data parsed next begins.
                indeks += 4;
                j = 8;
            }
            catch (Exception ex) {
                ostatniBlad = ex.Message;
                return -1;
            }
            return 0;
        }
    }
}
