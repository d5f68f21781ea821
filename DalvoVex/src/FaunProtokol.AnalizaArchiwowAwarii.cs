/*
 * Turns the payload of the response frame ramkaOdp into parametrOdczytowy entries appended to
 * parametryOdczyt. Each method sets the shared cursor indeks to two bytes past
 * daneUzytkownikaStart and reads little-endian 16- and 32-bit fields from there, reusing the
 * shared field p for each new entry. NumerWersjiRozkazu picks the layout: it chooses the capacity
 * divisors and which of the two failure-detection decoders runs. The archive-capacity decoder also
 * fills sector counts and sizes on Archiwa, then moves its results into parametryPomocne and
 * leaves parametryOdczyt as a new empty list.
 */
using System;
using System.Collections.Generic;

namespace DalvoVex
{
    public partial class FaunProtokol
    {
        /// <summary>
        /// Returns 0 on success and -1 on any exception. Reads eight 16-bit sector counts, five
        /// 32-bit archive descriptors and two 32-bit sector figures, then turns each sector count
        /// into a record capacity in place.
        /// </summary>
        private int analizaPojemnosciArchiwow()
        {
            // Set before any Archiwa is constructed below, so those objects can see the command
            // version.
            Archiwa.nrWersjiRozkazu = NumerWersjiRozkazu;
            indeks = daneUzytkownikaStart + 2;

            int podzielnik;
            int podzielnikTaryf;

            // Version 1 uses 102 as the record divisor for the settlement archive and 49 for the
            // two tariff archives. Every other version uses 80 and 45.
            if (NumerWersjiRozkazu == 1)
            {
                podzielnik = 102;
                podzielnikTaryf = 49;
            }
            else
            {
                podzielnik = 80;
                podzielnikTaryf = 45;
            }

            try
            {
                // Each 16-bit field is low byte first. For example, bytes 0x10, 0x02 give 0x0210 =
                // 528. At this point the values are raw sector counts, and they are rescaled
                // further down.
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. rozliczeniowego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. rocznego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. miesiecznego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. dobowego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. godzinnego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. o zmiennym okresie";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. taryfowego obieg 1.";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Pojemność arch. taryfowego obieg 2.";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                // With Count counted after the eight adds, Count-1 and Count-2 are the tariff
                // entries. The five 32-bit descriptors therefore go in reverse order: variable
                // period, hourly, daily, monthly, then yearly. Each entry is flagged with
                // MASKA_ARCHIWUM.
                parametryOdczyt[parametryOdczyt.Count - 3].Wartosc = new Archiwa((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], archiwaTyp);
                parametryOdczyt[parametryOdczyt.Count - 3].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;
                parametryOdczyt[parametryOdczyt.Count - 4].Wartosc = new Archiwa((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], archiwaTyp);
                parametryOdczyt[parametryOdczyt.Count - 4].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;
                parametryOdczyt[parametryOdczyt.Count - 5].Wartosc = new Archiwa((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], archiwaTyp);
                parametryOdczyt[parametryOdczyt.Count - 5].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;
                parametryOdczyt[parametryOdczyt.Count - 6].Wartosc = new Archiwa((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], archiwaTyp);
                parametryOdczyt[parametryOdczyt.Count - 6].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;
                parametryOdczyt[parametryOdczyt.Count - 7].Wartosc = new Archiwa((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks], archiwaTyp);
                parametryOdczyt[parametryOdczyt.Count - 7].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                indeks += 4;
                // The settlement entry takes no bytes from the frame. It always gets an Archiwa
                // built from the constant 31, so indeks does not move here.
                parametryOdczyt[parametryOdczyt.Count - 8].Wartosc = new Archiwa(31, archiwaTyp);
                parametryOdczyt[parametryOdczyt.Count - 8].typWartosci |= parametrOdczytowy.TypWartosci.MASKA_ARCHIWUM;
                p = new parametrOdczytowy();
                p.nazwa = "Ilość dostępnych sektorów pamięci zewnętrznej";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                // The available sector count and the sector size are stored on Archiwa, and the
                // size feeds every capacity formula below.
                Archiwa.SektorIloscMaks = p.iWartosc;
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Rozmiar sektorów pamięci zewnętrznej";
                p.jednostka = "B";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                Archiwa.SektoRozmiar = p.iWartosc;
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                // From here on the code uses absolute indices 1 to 8, which is the field i, not a
                // local. These line up with the eight entries added above only when
                // parametryOdczyt held exactly one entry on entry. Index 0 is never touched.
                i = 1;
                // SektorIloscSuma accumulates the raw sector counts of all eight archives before
                // each one is overwritten with a record capacity.
                Archiwa.SektorIloscSuma = parametryOdczyt[i].iWartosc;
                Archiwa.SektorIloscAktRozlicz = parametryOdczyt[i].iWartosc;
                // The settlement archive uses the version divisor. For example, 4 sectors of 4096
                // B under version 1 give 16384 / 102 = 160 by integer division, and under version
                // 0 they give 16384 / 80 = 204.
                parametryOdczyt[i].iWartosc = (parametryOdczyt[i++].iWartosc * Archiwa.SektoRozmiar) / podzielnik;
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                ((Archiwa)(parametryOdczyt[i].Wartosc)).SektorIloscAktualna = parametryOdczyt[i].iWartosc;
                // The five periodic archives divide by the record size from their own Archiwa
                // mask. For example, 3 sectors of 4096 B with a 64 B record give 192. A zero
                // record size throws, and the method then returns -1 through the catch.
                parametryOdczyt[i].iWartosc = ((parametryOdczyt[i].iWartosc * Archiwa.SektoRozmiar) / (((Archiwa)(parametryOdczyt[i++].Wartosc)).maska.RozmiaRekordu));
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                ((Archiwa)(parametryOdczyt[i].Wartosc)).SektorIloscAktualna = parametryOdczyt[i].iWartosc;
                parametryOdczyt[i].iWartosc = ((parametryOdczyt[i].iWartosc * Archiwa.SektoRozmiar) / (((Archiwa)(parametryOdczyt[i++].Wartosc)).maska.RozmiaRekordu));
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                ((Archiwa)(parametryOdczyt[i].Wartosc)).SektorIloscAktualna = parametryOdczyt[i].iWartosc;
                parametryOdczyt[i].iWartosc = ((parametryOdczyt[i].iWartosc * Archiwa.SektoRozmiar) / (((Archiwa)(parametryOdczyt[i++].Wartosc)).maska.RozmiaRekordu));
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                ((Archiwa)(parametryOdczyt[i].Wartosc)).SektorIloscAktualna = parametryOdczyt[i].iWartosc;
                parametryOdczyt[i].iWartosc = ((parametryOdczyt[i].iWartosc * Archiwa.SektoRozmiar) / (((Archiwa)(parametryOdczyt[i++].Wartosc)).maska.RozmiaRekordu));
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                ((Archiwa)(parametryOdczyt[i].Wartosc)).SektorIloscAktualna = parametryOdczyt[i].iWartosc;
                parametryOdczyt[i].iWartosc = ((parametryOdczyt[i].iWartosc * Archiwa.SektoRozmiar) / (((Archiwa)(parametryOdczyt[i++].Wartosc)).maska.RozmiaRekordu));
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                Archiwa.SektorIloscAktTaryfObieg1 = parametryOdczyt[i].iWartosc;
                // The tariff archives divide by podzielnikTaryf instead. For example, 2 sectors of
                // 4096 B under version 1 give 8192 / 49 = 167. Their raw counts are kept in
                // SektorIloscAktTaryfObieg1 and SektorIloscAktTaryfObieg2.
                parametryOdczyt[i].iWartosc = (parametryOdczyt[i++].iWartosc * Archiwa.SektoRozmiar) / podzielnikTaryf;
                Archiwa.SektorIloscSuma += parametryOdczyt[i].iWartosc;
                Archiwa.SektorIloscAktTaryfObieg2 = parametryOdczyt[i].iWartosc;
                parametryOdczyt[i].iWartosc = (parametryOdczyt[i++].iWartosc * Archiwa.SektoRozmiar) / podzielnikTaryf;

                // The decoded capacities go to parametryPomocne, and parametryOdczyt restarts
                // empty. On an exception this step is skipped, so partial entries stay in
                // parametryOdczyt.
                parametryPomocne = parametryOdczyt;
                parametryOdczyt = new List<DalvoVex.parametrOdczytowy>();
            }
            catch (Exception ex)
            {
                // A short frame or a failed cast ends up here. The message is kept in ostatniBlad
                // and logged.
                ostatniBlad = ex.Message;
                log.dodajLinie(ostatniBlad);
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Version 1 frames carry a second flag byte and the leak settings, so they need their own
        /// decoder.
        /// </summary>
        private int analizaWykrywaniaAwarii()
        {
            if (NumerWersjiRozkazu == 1)
            {
                return analizaWykrywaniaAwariiProtokolWersja1();
            }
            else
            {
                return analizaWykrywaniaAwariiProtokolWersja0();
            }
        }

        /// <summary>
        /// The layout is one flag byte, then four 16-bit fields: maximum flow, time, dT and minimum
        /// flow. There is no try/catch, so an exception from indexing ramkaOdp reaches the caller.
        /// It always returns 0.
        /// </summary>
        private int analizaWykrywaniaAwariiProtokolWersja0()
        {
            indeks = daneUzytkownikaStart + 2;
            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie błędu odwrotnej różnicy temp";
            p.iWartosc = ramkaOdp[indeks] & 0x01;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie błędu braku przepływu";
            // Bits 1–2 of the flag byte. A raw 2 is folded into 1, so the results are 0, 1 or 3.
            p.iWartosc = (ramkaOdp[indeks] & 0x06) >> 0x01;
            if (p.iWartosc == 2) p.iWartosc = 1;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie błędu maksymalnego przepływu";
            // Bits 3–4 give the maximum-flow detection mode, and bit 7 below is a single on/off
            // bit.
            p.iWartosc = (ramkaOdp[indeks] & 0x18) >> 0x03;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Rejestracja awarii";
            p.iWartosc = (ramkaOdp[indeks] & 0x80) >> 0x07;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            indeks++;
            p = new parametrOdczytowy();
            p.nazwa = "Wartość przepływu do błędu maks. przepływu";
            // Stored in tenths: a raw 125 becomes 12.5 m3/h in dWartosc, while iWartosc keeps 125.
            // The dT field below is scaled the same way.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = (p.iWartosc * 0.1);
            p.jednostka = "m3/h";
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            parametryOdczyt.Add(p);
            indeks += 2;
            p = new parametrOdczytowy();
            p.nazwa = "Czas do błędu braku przepływu";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.jednostka = "h";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            indeks += 2;
            p = new parametrOdczytowy();
            p.nazwa = "Wartość dT do blędu braku przepływu";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.dWartosc = (p.iWartosc * 0.1);
            p.jednostka = "C";
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            parametryOdczyt.Add(p);
            indeks += 2;
            p = new parametrOdczytowy();
            p.nazwa = "Wartość przepływu do blędu braku przepływu";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.jednostka = "dm3/h";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            indeks += 2;
            return 0;
        }

        /// <summary>
        /// Same first four flags as version 0. After them comes a second flag byte, which shifts
        /// the 16-bit fields to offsets 2–9, followed by leak thresholds, timings and the
        /// multiplier byte at offset 22. It always returns 0.
        /// </summary>
        private int analizaWykrywaniaAwariiProtokolWersja1()
        {
            indeks = daneUzytkownikaStart + 2;
            List<byte> bytes = new List<byte>();
            // All 23 bytes are copied first, so a frame too short for this layout fails before any
            // entry is added.
            for (int i = 0; i < 23; i++)
            {
                bytes.Add(ramkaOdp[indeks + i]);
            }

            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie błędu odwrotnej różnicy temp";
            p.iWartosc = bytes[0] & 0x01;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie błędu braku przepływu";
            p.iWartosc = (bytes[0] & 0x06) >> 0x01;
            if (p.iWartosc == 2) p.iWartosc = 1;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie błędu maksymalnego przepływu";
            p.iWartosc = (bytes[0] & 0x18) >> 0x03;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Informacja o aktywnosci logowania awarii";
            p.iWartosc = (bytes[0] & 0x80) >> 0x07;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wartość przepływu do błędu maks. przepływu";
            p.iWartosc = (bytes[3] << 8) + bytes[2];
            p.dWartosc = (p.iWartosc * 0.1);
            p.jednostka = "m3/h";
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Czas do błędu braku przepływu";
            p.iWartosc = (bytes[5] << 8) + bytes[4];
            p.jednostka = "h";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wartość dT do blędu braku przepływu";
            p.iWartosc = (bytes[7] << 8) + bytes[6];
            p.dWartosc = (p.iWartosc * 0.1);
            p.jednostka = "C";
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wartość przepływu do blędu braku przepływu";
            p.iWartosc = (bytes[9] << 8) + bytes[8];
            p.jednostka = "dm3/h";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Sygnalizacja awarii na diodzie LED";
            // Second flag byte: bits 0–1 set the LED signalling, bits 2–3 leak detection and bits
            // 4–5 fast-leak detection.
            p.iWartosc = (bytes[1] & 0x03) >> 0x00;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie wycieków";
            p.iWartosc = (bytes[1] & 0x0C) >> 0x02;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            // The leak-detection mode also selects the unit of the leak threshold further down.
            int jednostka = p.iWartosc;

            p = new parametrOdczytowy();
            p.nazwa = "Wykrywanie szybkich wycieków";
            p.iWartosc = (bytes[1] & 0x30) >> 0x04;
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            // The whole byte 22 is reported as the multiplier. Only its low two bits set the
            // threshold scale, and bits 2–4 give the operating system decoded at the end.
            p.nazwa = "Mnożnik liczydeł";
            p.iWartosc = bytes[22];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            int mnoznik = p.iWartosc & 0x03;
            p = new parametrOdczytowy();
            p.nazwa = "Próg sygnalizacji wycieku";
            // Bytes 10–13, low byte first. A top byte of 0x80 or more makes the int negative.
            p.iWartosc = (bytes[13] << 24) + (bytes[12] << 16) + (bytes[11] << 8) + bytes[10];
            // The multiplier picks the decimal places. For example, a raw 12345 gives 12.345 for
            // 0, 123.45 for 1, 1234.5 for 2 and 12345 for 3.
            switch(mnoznik)
            {
                case 0:
                    p.dWartosc = p.iWartosc / 1000.0;
                    break;
                case 1:
                    p.dWartosc = p.iWartosc / 100.0;
                    break;
                case 2:
                    p.dWartosc = p.iWartosc / 10.0;
                    break;
                case 3:
                    p.dWartosc = p.iWartosc / 1.0;
                    break;
            }

            // Leak mode 1 gives the unit m3 and mode 2 gives t. Any other mode leaves the unit
            // empty.
            p.jednostka = ""; if (jednostka == 1) p.jednostka = "m3"; if (jednostka == 2) p.jednostka = "t";
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Czas reakcji na wyciek";
            p.iWartosc = (bytes[15] << 8) + bytes[14];
            p.jednostka = "h";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Próg sygnalizacji szybkiego wycieku (procent przepływu nominalnego)";
            p.iWartosc = (bytes[17] << 8) + bytes[16];
            p.jednostka = "%";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Czas reakcji na szybki wyciek";
            p.iWartosc = (bytes[19] << 8) + bytes[18];
            // The frame counts in 10-second steps, so a raw 6 is reported as 60 s.
            p.iWartosc *= 10;
            p.jednostka = "s";
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Konfiguracji sygnalizacji awarii na diodzie LED";
            p.iWartosc = (bytes[21] << 8) + bytes[20];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "System pracy licznika";
            // Only values 1 and 2 get a text. For other values sWartosc is not set here, even
            // though the entry is typed TEKST.
            p.iWartosc = (bytes[22] >> 0x02) & 0x07;
            if (p.iWartosc == 1)
                p.sWartosc = "Obieg zamknięty";
            else if (p.iWartosc == 2)
                p.sWartosc = "Obieg zamknięty z wykrywaniem wycieków";

            p.typWartosci = parametrOdczytowy.TypWartosci.TEKST;
            parametryOdczyt.Add(p);

            return 0;
        }

        /// <summary>
        /// Reads a 32-bit timestamp and one flag byte. It does not catch exceptions and always
        /// returns 0.
        /// </summary>
        private int analizaCzasu()
        {
            indeks = daneUzytkownikaStart + 2;
            p = new parametrOdczytowy();
            p.nazwa = "Czas";
            p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.TIME;
            // The raw value is a count of seconds from the epoch built on this line. For example,
            // 86400 yields midnight one day later. The DateTime has unspecified kind.
            p.Wartosc = (new DateTime(1970, 1, 1, 0, 0, 0)).AddSeconds(p.iWartosc);
            parametryOdczyt.Add(p);
            indeks += 4;
            p = new parametrOdczytowy();
            p.nazwa = "Automatyczna zmiana czasu zima / lato";
            // The whole byte is reported as it is, with no bit masking.
            p.iWartosc = ramkaOdp[indeks];
            p.typWartosci = parametrOdczytowy.TypWartosci.INT;
            parametryOdczyt.Add(p);
            return 0;
        }
    }
}
