/*
 * Decodes the user-data block of a response frame (ramkaOdp) into named, unit-tagged entries
 * appended to parametryOdczyt. The blocks cover flow-computer metrology, pulse inputs, circuit
 * user settings and archive timing. Every entry point sets the shared cursor indeks to
 * daneUzytkownikaStart + 2 and then walks the frame strictly forward. Multi-byte numbers are read
 * low byte first. Later fields are scaled by looking back a fixed number of entries into
 * parametryOdczyt, so the order of the Add calls is part of the format. Every step writes through
 * the shared fields p, indeks and i.
 */
using System;




namespace DalvoVex
{
    public partial class FaunProtokol
    {
        /// <summary>
        /// Reads the 3 bytes decoded by przelicznikPrzeplywomierz, then a 2-byte nominal flow and a
        /// 4-byte pulse constant, advancing indeks by 9 in total. It returns 0 on success or -1
        /// after an exception.
        /// </summary>
        private int analizaMetrologiiObiegow()
        {
            // Any exception, such as an index past the end of ramkaOdp, is caught below. Its
            // message goes to ostatniBlad and the log, and the method returns -1. Entries added
            // before the failure stay in parametryOdczyt.
            try
            {
                indeks = daneUzytkownikaStart + 2;//indeks bez aska i parzystości
                // Adds exactly nine entries and moves indeks forward by three bytes, which the
                // look-back at Count - 5 below relies on.
                przelicznikPrzeplywomierz();//analiza przelicznika przepływomierz 1. obiegu
                //znamionowy przepływ obiegu
                p = new parametrOdczytowy();
                p.nazwa = "Przepływ znamionowy";
                // Two bytes, low byte first, in tenths. Bytes 0x96, 0x00 give 150, shown as 15.0.
                p.dWartosc = (((ramkaOdp[(indeks + 1)] << 8) + ramkaOdp[indeks]) / 10.0);
                p.sWartosc = p.dWartosc.ToString("f1");
                p.jednostka = "m3/h";
                parametryOdczyt.Add(p);
                indeks += 2;
                //stała impulsu obiegu
                p = new parametrOdczytowy();
                p.nazwa = "Stała impulsu"; 
                // Four bytes assembled low byte first into one integer before scaling.
                p.dWartosc = (ramkaOdp[(indeks + 3)] << 24) + (ramkaOdp[(indeks + 2)] << 16)
                    + (ramkaOdp[(indeks + 1)] << 8) + ramkaOdp[indeks];
                // At this point Count - 5 is the "Jednostka impulsu" entry from
                // przelicznikPrzeplywomierz. The nominal flow is at Count - 1, and the three
                // entries from the third config byte sit between them. Value 0 (dm3/imp) scales
                // the raw number by 1/10 and value 1 (imp/dm3) by 1/100, so raw 1234 becomes 123.4
                // or 12.34.
                if (parametryOdczyt[parametryOdczyt.Count - 5].iWartosc == 0)
                {
                    p.dWartosc = (p.dWartosc / 10.0);
                    p.sWartosc = p.dWartosc.ToString("f1");
                }
                else
                    if (parametryOdczyt[parametryOdczyt.Count - 5].iWartosc == 1)
                    {
                        p.dWartosc = (p.dWartosc / 100.0);
                        p.sWartosc = p.dWartosc.ToString("f2");
                    }
                parametryOdczyt.Add(p);
                indeks += 4;
            }
            catch (Exception ex) { ostatniBlad = ex.Message; log.dodajLinie(ex.Message); return -1; }

            return 0;
        }
        //analiza danych metrologicznych przelicznika przepływomierz
        private void przelicznikPrzeplywomierz()
        {
            // The first config byte packs three fields: bits 0–1 give the computer type, bit 2 the
            // mounting place, and bits 3–4 the working system. For example, 0x0D gives type 1
            // (Ciepłomierz), bit 2 = 1 (Powrót) and system 1 (obieg zamknięty).
            p = new parametrOdczytowy();
            p.nazwa = "Typ przelicznika";
            p.iWartosc = (ramkaOdp[indeks] & 3);
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywny"; break;
                case 1: p.sWartosc = "Ciepłomierz"; break;
                case 2: p.sWartosc = "Chłodnomierz"; break;
                default: p.sWartosc = "Nieznany"; break;
            }
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Miejsce montażu";
            p.iWartosc = ((ramkaOdp[indeks] & 4) >> 2);
            // Bit 2 can only be 0 or 1, so both values get text.
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Zasilanie"; break;
                case 1: p.sWartosc = "Powrót"; break;
            }
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "System pracy";
            p.iWartosc = ((ramkaOdp[indeks] & 0x18) >> 3);
            // A system value of 3 matches no case and leaves sWartosc unset.
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Obieg nieaktywny"; break;
                case 1: p.sWartosc = "obieg zamknięty"; break;
                case 2: p.sWartosc = "Obieg otwarty"; break;
            }
            parametryOdczyt.Add(p);
            indeks++;
            p = new parametrOdczytowy();
            p.nazwa = "Jednostka ciepła";
            // The second byte is used whole as the heat unit.
            p.iWartosc = ramkaOdp[indeks];
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "J"; break;
                case 1: p.sWartosc = "cal"; break;
                case 2: p.sWartosc = "Wh"; break;
                case 3: p.sWartosc = "MWh"; break;
                // Any value above 3 is stored as 0 with text "J", so later code never sees an
                // out-of-range heat unit.
                default: p.sWartosc = "J"; p.iWartosc = 0; break;
            }
            parametryOdczyt.Add(p);
            indeks++;
            p = new parametrOdczytowy();
            p.nazwa = "Możliwy zakres konfiguracji";
            // The third byte holds five fields. Bits 0–1 give the configuration range, bit 2 the
            // pulse unit, bits 3–4 a power-of-ten counter multiplier, bits 5–6 the transducer
            // dynamics, and bit 7 the protocol flag.
            p.iWartosc = (ramkaOdp[indeks] & 3);
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Przelicznik nieuruchomiony"; break;
                case 1: p.sWartosc = "Przelicznik uruchomiony"; break;
                case 2: p.sWartosc = "Przelicznik skonfigurowany dla wykrytego przetwornika"; break;
            }
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Jednostka impulsu";
            p.iWartosc = (ramkaOdp[indeks] & 4) >> 2;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "dm3/imp"; break;
                case 1: p.sWartosc = "imp/dm3"; break;
            }
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Jednostka licznika (mnożnik)";
            p.iWartosc = ((ramkaOdp[indeks] & 0x18) >> 3);
            p.sWartosc = "m3";
            // The multiplier is 10 raised to the two-bit field: 0 gives 1 and 3 gives 1000, with
            // the text always "m3".
            p.dWartosc = Math.Pow(10.0, p.iWartosc); 
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Dynamika przetwornika";
            p.iWartosc = ((ramkaOdp[indeks] & 0x60) >> 5);
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "1/50"; break;
                case 1: p.sWartosc = "1/100"; break;
                case 2: p.sWartosc = "1/250"; break;
            }
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Protokół przetwornika";
            // Only the bit value is kept here. No text is assigned.
            p.iWartosc = ((ramkaOdp[indeks] & 0x80) >> 7);
            parametryOdczyt.Add(p);
            indeks++;
        }
        //analiza danych metrologicznych wejścia impulsów
        private int aWejscieImp(String nrWejscia)
        {
            // Decodes one pulse input from 9 bytes: a config byte, a 4-byte pulse constant and a
            // 4-byte factory number. nrWejscia is appended to every entry name so several inputs
            // can be told apart.
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj "+nrWejscia;
            // Config byte layout: bits 0–2 give the input kind, bits 3–4 the pulse unit, bits 5–6
            // the unit multiplier text, and bit 7 the display circuit. Kinds 5–7 match no case.
            p.iWartosc = ramkaOdp[indeks] & 7;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Nieaktywne"; break;
                case 1: p.sWartosc = "Impulsowe"; break;
                case 2: p.sWartosc = "Alarmowe"; break;
                case 3: p.sWartosc = "Przepływomierz 2. obiegu"; break;
                case 4: p.sWartosc = "Interfejs cyfrowy przetwornika"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Jednostka impulsów "+nrWejscia;
            p.iWartosc = (ramkaOdp[indeks] & 0x18) >> 3;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "dm / imp"; break;
                case 1: p.sWartosc = "imp / dm"; break;
                case 2: p.sWartosc = "imp / kWh"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Mnożnik jednostki impulsu "+nrWejscia;
            p.iWartosc = (ramkaOdp[indeks] & 0x60) >> 5;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "0,001 m3; 0,1 kWh"; break;
                case 1: p.sWartosc = "0,01 m3; 1 kWh"; break;
                case 2: p.sWartosc = "0,1 m3; 0,01 MWh";  break;
                case 3: p.sWartosc = "1 m3; 0,1 MWh"; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            p = new parametrOdczytowy();
            p.nazwa = "Wyświetlanie "+nrWejscia;
            p.iWartosc = (ramkaOdp[indeks] & 0x80) >> 7;
            switch (p.iWartosc)
            {
                case 0: p.sWartosc = "Obieg 1."; break;
                case 1: p.sWartosc = "Obieg 2."; break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            indeks++;
            p = new parametrOdczytowy();
            p.nazwa = "Stała impulsu "+nrWejscia;
            p.dWartosc = (ramkaOdp[indeks + 3] <<24) + (ramkaOdp[indeks + 2] << 16)
                + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            // Count - 3 is the "Jednostka impulsów" entry added just above, and its text is reused
            // as this constant's unit.
            p.jednostka = parametryOdczyt[parametryOdczyt.Count - 3].sWartosc;
            // Pulse unit 0 (dm/imp) and 2 (imp/kWh) use tenths, and 1 (imp/dm) uses thousandths.
            // Raw 12345 becomes 1234.5 or 12.345. Unit 3 matches no case, so the raw value stays
            // unscaled and no text is set.
            switch (parametryOdczyt[parametryOdczyt.Count - 3].iWartosc)
            {
                case 0:
                case 2:
                    {
                        p.dWartosc = (p.dWartosc / 10.0);
                        p.sWartosc = p.dWartosc.ToString("f1");
                    } break;
                case 1:
                    {
                        p.dWartosc = (p.dWartosc / 1000.0);
                        p.sWartosc = p.dWartosc.ToString("f3");
                    } break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
            parametryOdczyt.Add(p);
            indeks += 4;           
            p = new parametrOdczytowy();
            p.nazwa = "Nr fabryczny " +nrWejscia;
            // Each byte becomes two lowercase hex digits, highest byte first. Bytes 0x78, 0x56,
            // 0x34, 0x12 give "12345678".
            p.sWartosc = ramkaOdp[(indeks+3)].ToString("x2")+ramkaOdp[(indeks+2)].ToString("x2")
                +ramkaOdp[(indeks+1)].ToString("x2")+ramkaOdp[indeks].ToString("x2");
            p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
            parametryOdczyt.Add(p);
            indeks+=4;
            return 0;
        }
        //analiza danych użytkownika wejść impuslowych
        private int analizaWejscImp()
        {
            // Decodes a single pulse input with an empty suffix, so entry names end with a
            // trailing space, such as "Rodzaj ".
            indeks = daneUzytkownikaStart + 2;//indeks bez aska i parzystości
            //wejście impulsów
            aWejscieImp("");
            // There is no try/catch here, so an exception from aWejscieImp reaches the caller
            // instead of producing -1.
            return 0;
        }
        //analiza danych użytkownika obiegu
        private int analizaUzytkownikaObiegu()
        {
            // Decodes the circuit user block: a 4-byte dead band, a flag byte, a tariff-method
            // byte, a 4-byte cooling threshold, two 4-byte tariff thresholds and a multiplier
            // byte. That is 19 bytes after the start offset. It returns -1 after any exception, as
            // analizaMetrologiiObiegow does.
            indeks = daneUzytkownikaStart + 2;//indeks bez aska i parzystości
            try
            {
                //nieczułośc pomiaru temperatury (1 obieg)
                p = new parametrOdczytowy();
                p.nazwa = "Nieczułość dT pomiaru energii";
                // The raw value is in thousandths of a degree. Raw 1500 becomes 1.5 and is shown
                // with one decimal.
                p.dWartosc = (((ramkaOdp[(indeks + 3)] << 24) + (ramkaOdp[(indeks + 2)] << 16) 
                    + (ramkaOdp[(indeks + 1)] << 8) + ramkaOdp[indeks]) / 1000.0);
                p.sWartosc = p.dWartosc.ToString("f1");
                p.jednostka = "C";
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                parametryOdczyt.Add(p);
                indeks += 4;
                //Aktywacja dodatkowego rejestru chłodu obiegu 1
                p = new parametrOdczytowy();
                p.nazwa = "Aktywacja dodatkowego rejestru chłodu / ciepła obiegu ";
                // This byte holds five fields. Bit 0 activates the extra register, bit 1 activates
                // the threshold, bits 2–4 give the tariff kind of circuit 1, and bits 5–7 give the
                // tariff kind of circuit 2. Indeks stays on this byte until all five are read.
                p.iWartosc = ramkaOdp[indeks] & 0x01;
                switch (p.iWartosc)
                {
                    case 0: p.sWartosc = "Nieaktywne"; break;
                    case 1: p.sWartosc = "Aktywne"; break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                parametryOdczyt.Add(p);
                //Aktywacja progu pomiaru chłodu obiegu 1
                p = new parametrOdczytowy();
                p.nazwa = "Aktywacja progu pomiaru chłodu / ciepła obiegu ";
                p.iWartosc = (ramkaOdp[indeks] & 0x02) >>1;
                switch (p.iWartosc)
                {
                    case 0: p.sWartosc = "Nieaktywne"; break;
                    case 1: p.sWartosc = "Aktywne"; break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                parametryOdczyt.Add(p);
                //taryfy
                p = new parametrOdczytowy();
                p.nazwa = "Rodzaj taryfy 1. obiegu ";
                // Tariff kinds 6 and 7 match no case and get no text.
                p.iWartosc = (ramkaOdp[indeks] & 0x1C)>>2;
                switch (p.iWartosc)
                {
                    case 0: p.sWartosc = "Brak"; break;
                    case 1: p.sWartosc = "Moc"; break;
                    case 2: p.sWartosc = "Przepływ"; break;
                    case 3: p.sWartosc = "Temp. zasilania"; break;
                    case 4: p.sWartosc = "Temp. powrotu"; break;
                    case 5: p.sWartosc = "Różnica temp."; break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                parametryOdczyt.Add(p);
                p = new parametrOdczytowy();
                p.nazwa = "Rodzaj taryfy 2. obiegu ";
                p.iWartosc = (ramkaOdp[indeks] & 0xE0) >> 5;
                switch (p.iWartosc)
                {
                    case 0: p.sWartosc = "Brak"; break;
                    case 1: p.sWartosc = "Moc"; break;
                    case 2: p.sWartosc = "Przepływ"; break;
                    case 3: p.sWartosc = "Temp. zasilania"; break;
                    case 4: p.sWartosc = "Temp. powrotu"; break;
                    case 5: p.sWartosc = "Różnica temp."; break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                parametryOdczyt.Add(p);
                indeks++;
                p = new parametrOdczytowy();
                p.nazwa = "Sposób naliczania wartości taryfy obiegu ";
                // Only bit 0 of this byte is decoded.
                p.iWartosc = ramkaOdp[indeks] & 0x01;
                switch (p.iWartosc)
                {
                    case 0: p.sWartosc = "Proporcjonalnie"; break;
                    case 1: p.sWartosc = "W całości"; break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING;
                parametryOdczyt.Add(p);
                indeks++;
                //wyznaczanie progu wyznaczania chłodu obiegu na podstawie temperatury przepływomierza 1. obiegu
                p = new parametrOdczytowy();
                p.nazwa = "Próg pomiaru chłodu (temp. zasilania)";
                p.dWartosc = (((ramkaOdp[(indeks + 3)] << 24) + (ramkaOdp[(indeks + 2)] << 16)
                     + (ramkaOdp[(indeks + 1)] << 8) + ramkaOdp[indeks]) / 1000.0);
                p.sWartosc = p.dWartosc.ToString("f1");
                p.jednostka = "C";
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                parametryOdczyt.Add(p);
                indeks+=4;
                // Reads the multiplier byte ahead of time. It sits just past the two 4-byte tariff
                // thresholds at indeks..indeks+7, and the same byte is stored later as "mnoznik".
                // Both thresholds below use i for scaling.
                i= ramkaOdp[indeks + 8];
                //Próg taryfikacji 1. obiegu
                p = new parametrOdczytowy();
                p.nazwa = "Próg dla 1. taryfy";
                p.dWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16)
                    + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                // Count - 4 is "Rodzaj taryfy 1. obiegu". The entries after it are tariff 2, the
                // method and the cooling threshold.
                switch (parametryOdczyt[parametryOdczyt.Count - 4].iWartosc)
                {
                    // For a power tariff, the multiplier picks both scale and unit. 0 gives raw/10
                    // kW and 1 gives raw kW, while 2 gives raw/100 MW and 3 gives raw/10 MW. Raw
                    // 2500 with multiplier 2 gives 25.00 MW.
                    case 1: switch(i)
                        { 
                        case 0: p.dWartosc = (p.dWartosc / 10.0); p.jednostka = "kW"; p.sWartosc = p.dWartosc.ToString("f1"); break;
                        case 1: p.jednostka = "kW"; p.sWartosc = p.dWartosc.ToString("f1"); ; break;
                        case 2: p.dWartosc = (p.dWartosc / 100.0); p.jednostka = "MW"; p.sWartosc = p.dWartosc.ToString("f2"); ; break;
                        case 3: p.dWartosc = (p.dWartosc / 10.0); p.jednostka = "MW"; p.sWartosc = p.dWartosc.ToString("f1"); ; break;
                        } break;
                    // For a flow tariff, the multiplier moves the decimal point. 0 gives
                    // thousandths and 3 gives whole units, always in m3/h. Raw 2500 with
                    // multiplier 1 gives 25.00.
                    case 2: switch(i)
                        {
                        case 0: p.dWartosc = (p.dWartosc / 1000.0); p.sWartosc = p.dWartosc.ToString("f3");break;
                        case 1: p.dWartosc = (p.dWartosc / 100.0); p.sWartosc = p.dWartosc.ToString("f2"); break;
                        case 2: p.dWartosc = (p.dWartosc / 10.0); p.sWartosc = p.dWartosc.ToString("f1"); break;
                        case 3: p.sWartosc = p.dWartosc.ToString("f0"); break;
                        }
                        p.jednostka = "m3/h"; break;
                    // Temperature-based tariffs are always in tenths of a degree. Kind 0 (no
                    // tariff) shows the raw integer with no unit.
                    case 3: case 4: case 5:
                        p.jednostka = "C"; p.dWartosc = (p.dWartosc / 10.0); p.sWartosc = p.dWartosc.ToString("f1"); break;
                    case 0: p.jednostka = ""; p.sWartosc = p.dWartosc.ToString("f0"); break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                parametryOdczyt.Add(p);
                indeks+=4;
                //Próg taryfikacji 2. obiegu
                p = new parametrOdczytowy();
                p.nazwa = "Próg dla 2. taryfy";
                p.dWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16)
                    + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                // After the first threshold was added, Count - 4 now points at "Rodzaj taryfy 2.
                // obiegu", so this threshold is scaled by circuit 2's tariff kind.
                switch (parametryOdczyt[parametryOdczyt.Count - 4].iWartosc)
                {
                    case 1:
                        switch (i)
                        {
                            case 0: p.dWartosc = (p.dWartosc / 10.0); p.jednostka = "kW"; p.sWartosc = p.dWartosc.ToString("f1"); break;
                            case 1: p.jednostka = "kW"; p.sWartosc = p.dWartosc.ToString("f1"); ; break;
                            case 2: p.dWartosc = (p.dWartosc / 100.0); p.jednostka = "MW"; p.sWartosc = p.dWartosc.ToString("f2"); ; break;
                            case 3: p.dWartosc = (p.dWartosc / 10.0); p.jednostka = "MW"; p.sWartosc = p.dWartosc.ToString("f1"); ; break;
                        } break;
                    case 2:
                        switch (i)
                        {
                            case 0: p.dWartosc = (p.dWartosc / 1000.0); p.sWartosc = p.dWartosc.ToString("f3"); ; break;
                            case 1: p.dWartosc = (p.dWartosc / 100.0); p.sWartosc = p.dWartosc.ToString("f2"); ; break;
                            case 2: p.dWartosc = (p.dWartosc / 10.0); p.sWartosc = p.dWartosc.ToString("f1"); ; break;
                            case 3: p.sWartosc = p.dWartosc.ToString("f0"); ; break;
                        }
                        p.jednostka = "m3/h"; break;
                    case 3: case 4: case 5:
                        p.jednostka = "C"; p.dWartosc = (p.dWartosc / 10.0); p.sWartosc = p.dWartosc.ToString("f1"); break;
                    case 0: p.jednostka = ""; p.sWartosc = p.dWartosc.ToString("f0"); break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
                parametryOdczyt.Add(p);
                indeks+=4;
                p = new parametrOdczytowy();
                // This is the same byte already read into i. It is stored as an integer entry with
                // no text.
                p.nazwa = "mnoznik";
                p.iWartosc = ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                // The multiplier byte is also handed to jedn.
                jedn.UstawJednostki(p.iWartosc);
            }
            catch (Exception ex) { ostatniBlad = ex.Message; log.dodajLinie(ostatniBlad); return -1; }
            return 0;
        }
        /// <summary>
        /// Applies the tariff-kind and multiplier scaling to an entry that was already read. The
        /// rules match the threshold decoding above, except that power with multiplier 1 is
        /// formatted with no decimals. The p parameter hides the field p, so only the passed entry
        /// is changed.
        /// </summary>
        private void obliczMocPrzeplywTempPoOdczycie(parametrOdczytowy p, byte typ, int mnoznik)
        {
            // typ uses the tariff-kind codes: 0 none, 1 power, 2 flow, 3–5 temperatures. Values
            // outside 0–5 leave the value and text untouched, but the type is still set to DOUBLE.
            switch (typ)
            {
                case 1:
                    switch (mnoznik)
                    {
                        case 0: p.dWartosc = (p.dWartosc / 10.0); p.jednostka = "kW"; p.sWartosc = p.dWartosc.ToString("f1"); break;
                        case 1: p.jednostka = "kW"; p.sWartosc = p.dWartosc.ToString("f0"); ; break;
                        case 2: p.dWartosc = (p.dWartosc / 100.0); p.jednostka = "MW"; p.sWartosc = p.dWartosc.ToString("f2"); ; break;
                        case 3: p.dWartosc = (p.dWartosc / 10.0); p.jednostka = "MW"; p.sWartosc = p.dWartosc.ToString("f1"); ; break;
                    } break;
                case 2:
                    switch (mnoznik)
                    {
                        case 0: p.dWartosc = (p.dWartosc / 1000.0); p.sWartosc = p.dWartosc.ToString("f3"); break;
                        case 1: p.dWartosc = (p.dWartosc / 100.0); p.sWartosc = p.dWartosc.ToString("f2"); break;
                        case 2: p.dWartosc = (p.dWartosc / 10.0); p.sWartosc = p.dWartosc.ToString("f1"); break;
                        case 3: p.sWartosc = p.dWartosc.ToString("f0"); break;
                    }
                    p.jednostka = "m3/h"; break;
                case 3: case 4: case 5:
                    p.jednostka = "C"; p.dWartosc = (p.dWartosc / 10.0); p.sWartosc = p.dWartosc.ToString("f1"); break;
                case 0: p.jednostka = ""; p.sWartosc = p.dWartosc.ToString("f0"); break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.DOUBLE;
        }
        //========analiza struktury z okresami archiwizacji
        private int analizaCzasuArchiwow()
        {
            // Decodes the archive-timing block: two 2-byte periods in minutes and then six single
            // bytes, advancing indeks by 10. The single bytes cover the annual and settlement
            // archive month, day and hour, plus the settlement cycle.
            indeks = daneUzytkownikaStart + 2;//indeks bez aska i parzystości
            //Okres uśredniania
            p = new parametrOdczytowy();
            p.nazwa = "Okres uśredniania";
            // Two bytes, low byte first. Bytes 0x3C, 0x00 give 60 minutes.
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.jednostka = "min";
            parametryOdczyt.Add(p);
            indeks+=2;
            //Okres zapisu danych minutowych
            p = new parametrOdczytowy();
            p.nazwa = "Okres zapisu danych minutowych";
            p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
            p.jednostka = "min";
            parametryOdczyt.Add(p);
            indeks+=2;
            //Miesiąc zapisu archiwum rocznego;
            p = new parametrOdczytowy();
            p.nazwa = "Miesiąc zapisu archiwum rocznego";
            // Each calendar field is one raw byte stored as-is, with no range check or text.
            p.iWartosc = ramkaOdp[indeks];
            parametryOdczyt.Add(p);
            indeks++;
            //Dzień zapisu archiwum rocznego i miesięcznego
            p = new parametrOdczytowy();
            p.nazwa = "Dzień zapisu archiwum rocznego i miesięcznego";
            p.iWartosc = ramkaOdp[indeks];
            parametryOdczyt.Add(p);
            indeks++;
            //Godzina zapisu archiwum rocznego
            p = new parametrOdczytowy();
            p.nazwa = "Godzina zapisu archiwum rocznego";
            p.iWartosc = ramkaOdp[indeks];
            parametryOdczyt.Add(p);
            indeks++;
            //Godzina zapisu archiwum rozliczeniowego
            p = new parametrOdczytowy();
            p.nazwa = "Godzina zapisu archiwum rozliczeniowego";
            p.iWartosc = ramkaOdp[indeks];
            parametryOdczyt.Add(p);
            indeks++;
            //Dzień zapisu archiwum rozliczeniowego
            p = new parametrOdczytowy();
            p.nazwa = "Dzień zapisu archiwum rozliczeniowego";
            p.iWartosc = ramkaOdp[indeks];
            parametryOdczyt.Add(p);
            indeks++;
            //Miesiąc zapisu archiwum rozliczeniowego
            p = new parametrOdczytowy();
            p.nazwa = "Miesiąc zapisu archiwum rozliczeniowego";
            p.iWartosc = ramkaOdp[indeks];
            parametryOdczyt.Add(p);
            indeks++;
            //Cykle zapisu archiwum rozliczeniowego
            p = new parametrOdczytowy();
            p.nazwa = "Cykle zapisu archiwum rozliczeniowego";
            p.iWartosc = ramkaOdp[indeks];
            // Cycle 0 is monthly and 1 is yearly. Any other value leaves sWartosc unset.
            if (p.iWartosc == 0) p.sWartosc = "Miesięczny";
            else if (p.iWartosc == 1) p.sWartosc = "Roczny";
            parametryOdczyt.Add(p);
            indeks++;
            return 0;
        }
    }

}
