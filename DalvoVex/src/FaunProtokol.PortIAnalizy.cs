/*
 * Sets up a serial link to a metering device and turns the bytes of its reply frames into a list
 * of named parameters. Each constructor picks port settings through one of the UstawPortCom
 * overloads and then calls inicjuj. OdczytDanychFabrycznych and odczyt send a command through
 * zapisDanych, then read parametryOdczyt[0].iWartosc as a status, and only 0 lets them go on. Each
 * analiza method below starts at daneUzytkownikaStart + 2 and walks ramkaOdp with the shared
 * indeks field, decoding little-endian 16- and 32-bit fields into parametrOdczytowy entries
 * appended to parametryOdczyt. Scratch fields such as i, j, p, kal, tabStr and sb are class-level,
 * so each call overwrites what the previous call left in them.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;

namespace DalvoVex
{
    public partial class FaunProtokol
    {
        /// <summary>
        /// Starts three seconds before construction. UstawSzyfrowanieiOpto moves it to the current
        /// time each time opto is switched on, and leaves it alone when opto is switched off.
        /// </summary>
        private DateTime optoLast = DateTime.Now.AddSeconds(-3);

        private int numerWersjiRozkazu = 0;
        private DateTime ostatniaTransmisja = DateTime.Now;


        /// <summary>
        /// Domyślny konstruktor informuje o użyciu portu com1 (indeks1) z prędkością 4800, bez kontroli parzystości i czasem opóźnienia 1000 ms.
        /// </summary>
        public FaunProtokol()
        {
            // The only six-argument overload is the byte one, so 2400 is read as a speed index. It
            // matches no case, so the default gives 4800 baud, and parity code 2 gives
            // Parity.None. The result is COM1, 4800, N, a 1000 ms read timeout, encryption on and
            // opto off.
            UstawPortCom(1, 2400, 2, 1000, true, false);
            inicjuj();
        }

        /// <summary>
        /// Domyślny konstruktor informuje o użyciu portu com1 (indeks1) z prędkością 4800, bez kontroli parzystości i czasem opóźnienia 1000 ms. Pozwala włączyć szyfrowanie i optokoplery.
        /// </summary>
        public FaunProtokol(bool czySzyfrowanie, bool czyOpto)
        {
            // 4800 is not a speed index either, so the switch default again yields 4800 baud, and
            // parity code 2 maps to Parity.None.
            UstawPortCom(1, 4800, 2, 1000, czySzyfrowanie, czyOpto);
            inicjuj();
        }

        /// <summary>
        /// Konstruktor pozwala podać dokładną specyfikację urządzenia szeregowego. Pozwala włączyć szyfrowanie i optokoplery.
        /// </summary>
        /// <param name="nazwaPortu">np. COM1</param>
        /// <param name="pred"></param>
        /// <param name="parz"></param>
        /// <param name="czasCzekaniaO"></param>
        /// <param name="czySzyfrowanie"></param>
        /// <param name="czyOpto"></param>
        public FaunProtokol(string nazwaPortu, Int32 pred, Parity parz, Int32 czasCzekaniaO, Boolean czySzyfrowanie, Boolean czyOpto)
        {
            // The string overload does not touch the encryption and opto flags, so they are set
            // here. They are assigned after inicjuj, so the arguments are what stays in the
            // fields.
            UstawPortCom(nazwaPortu, pred, parz, czasCzekaniaO);
            inicjuj();
            szyfrowanie = czySzyfrowanie;
            opto = czyOpto;
        }

        public Boolean Logi
        {
            get
            {
                return log.Aktywne;
            }
            set
            {
                log.Aktywne = value;
            }
        }

        public bool DodatkoweWyjscieImpulsoweNaModuleKomunikacyjnymDrugimAktywne
        {
            get
            {
                return dodatkoweWyjscieImpulsoweNaModuleKomunikacyjnymDrugimAktywne;                
            }
        }
        public Boolean DrugiModulKomunikacyjnyAktywnyPredkoscWiekszaOd9600
        {
            get
            {
                // True only when the second module is active and its speed flag is also set. If
                // either flag is false, this is false.
                return drugiModulKomunikacyjnyAktywny && drugiModulKomunikacyjnyPredkoscWiekszaOd9600;
            }
        }

        public String Uwagi
        {
            get
            {
                return uwagi;
            }
        }

        #region Metody publiczne
        
        public void UstawPortCom(string portName, Int32 predkosc, Parity parzystosc, Int32 czasCzekaniaOdp)
        {
            // Builds a label from the port name, the speed and the first letter of the Parity enum
            // name. For example COM3, 9600 and Parity.Even give "COM3 9600 E". None, Odd, Mark and
            // Space give N, O, M and S.
            polaczenie = String.Format("{0} {1} {2}", portName, predkosc, parzystosc.ToString().Substring(0, 1));

            // The first call creates the port with 8 data bits and one stop bit. Later calls reuse
            // that object and change only its name, speed and parity. SerialPort refuses a
            // PortName change while the port is open, so call this with the port closed.
            if (portCom == null)
            {
                portCom = new SerialPort(portName, predkosc, parzystosc, 8, StopBits.One);
            }
            else
            {
                portCom.PortName = portName;
                portCom.BaudRate = predkosc;
                portCom.Parity = parzystosc;
            }

            portCom.ReadTimeout = czasCzekaniaOdp;
            // -1 is SerialPort.InfiniteTimeout, so a write waits until all bytes are sent.
            // ReadTimeout above bounds each read in milliseconds.
            portCom.WriteTimeout = -1;
            portCom.DtrEnable = true;
        }

        /// <summary>
        /// Takes codes rather than raw values. predkosc 0 to 10 selects a baud rate, parzystosc 0
        /// to 4 selects a parity, and nrPortu becomes the number in "COMn". An unknown speed code
        /// falls back to 4800 and an unknown parity code falls back to Even. The encryption and
        /// opto flags are stored before anything else.
        /// </summary>
        public void UstawPortCom(Byte nrPortu, Int32 predkosc, Byte parzystosc, Int32 czasCzekaniaOdp, Boolean szyfrowanie, Boolean opto)
        {
            this.szyfrowanie = szyfrowanie;
            this.opto = opto;

            // The result goes into the shared field i. For example code 5 gives 9600. Codes 6 and
            // 7 both give 19200. A raw rate such as 2400 is not a code here and falls to the
            // default.
            switch (predkosc)
            {
                case 0:
                    i = 300;
                    break;
                case 1:
                    i = 600;
                    break;
                case 2:
                    i = 1200;
                    break;
                case 3:
                    i = 2400;
                    break;
                case 4:
                    i = 4800;
                    break;
                case 5:
                    i = 9600;
                    break;
                case 6:
                    i = 19200;
                    break;
                case 7:
                    i = 19200;
                    break;
                case 8:
                    i = 38400;
                    break;
                case 9:
                    i = 57600;
                    break;
                case 10:
                    i = 115200;
                    break;
                default:
                    i = 4800;
                    break;
            }

            polaczenie = String.Format("COM{0} {1} ", nrPortu, i);
            
            // j receives the numeric value of System.IO.Ports.Parity (None 0, Odd 1, Even 2, Mark
            // 3, Space 4), and the appended letter matches it. For example code 2 gives j = 0,
            // Parity.None and "N", so polaczenie becomes "COM1 4800 N".
            switch (parzystosc)
            {
                case 0:
                    j = 2;
                    polaczenie += "E";
                    break;
                case 1:
                    j = 3;
                    polaczenie += "M";
                    break;
                case 2:
                    j = 0;
                    polaczenie += "N";
                    break;
                case 3:
                    j = 1;
                    polaczenie += "O";
                    break;
                case 4:
                    j = 4;
                    polaczenie += "S";
                    break;
                default:
                    j = 2;
                    polaczenie += "E";
                    break;
            }

            // A new port gets 8 data bits and one stop bit. A reused port changes only its name,
            // speed, parity and read timeout. This overload sets no WriteTimeout, so a new port
            // keeps the SerialPort default.
            if (portCom == null)
            {
                portCom = new SerialPort("COM" + nrPortu, i, (Parity)j, 8, StopBits.One);
                portCom.ReadTimeout = czasCzekaniaOdp;
            }
            else
            {
                portCom.PortName = "COM" + nrPortu;
                portCom.BaudRate = i;
                portCom.Parity = (Parity)j;
                portCom.ReadTimeout = czasCzekaniaOdp;
            }

            portCom.DtrEnable = true;
        }

        /// <summary>
        /// Parametry adresowania w transmisji
        /// </summary>
        /// <param name="adresowanie"></param>
        /// <param name="adres"></param>
        public void UstawAdresowanie(Byte adresowanie, Byte[] adres)
        {
            // Stores the caller's array itself, not a copy. Later changes the caller makes to that
            // array show up in the stored address.
            this.adresowanie = adresowanie;
            this.adres = adres;
        }

        /// <summary>
        /// Parametry adresowania w transmisji
        /// </summary>
        /// <param name="adresowanie"></param>
        /// <param name="adres"></param>
        public void UstawAdresowanie(Byte adresowanie, Byte adres)
        {
            this.adresowanie = adresowanie;
            // Overwrites only the first byte of the array already held in adres, and the other
            // bytes stay. adres must already be a non-empty array here, otherwise this write
            // throws.
            this.adres[0] = adres;
        }

        /// <summary>
        /// Zmiana parametrów szyfrowania i optokoplerów na żywo
        /// </summary>
        /// <param name="czySzyfrowanie"></param>
        /// <param name="czyOpto"></param>
        public void UstawSzyfrowanieiOpto(Boolean czySzyfrowanie, Boolean czyOpto)
        {
            szyfrowanie = czySzyfrowanie;
            opto = czyOpto;
            // Only switching opto on resets the timestamp. Switching it off keeps the old value.
            if (opto) optoLast = DateTime.Now;
        }

        /// <summary>
        /// Odczytuje dane podzielone na pozcyje spełniające wymagania
        /// IEC EN 1434 załącznik F.5.1.1
        /// ale w Fauna-2000 w tabeli nie ma bajtów rezerwowych
        /// dlatego ten załącznik nie jest używany
        /// </summary>
        /// <returns></returns>
        public System.Int32 OdczytDanychFabrycznych()
        {
            try
            {
                           
                // Return codes: -2 when zapisDanych reports failure, -4 when the reply status is
                // non-zero, -3 when analizaDanychFabrycznych fails, -1 on an exception and 0 on
                // success. Every path calls log.zapisz before it returns.
                log.dodajLinie(jezyk.odczytDanychFabrycznych);
                // ostatniBlad is reset to this heading. Any later message from this read is
                // appended after it, not after an older error.
                ostatniBlad = jezyk.odczytDanychFabrycznych + ":\n";
                // Command byte 0x50 is sent with no parameter list. The zamknaCom field is passed
                // through unchanged.
                if (zapisDanych(0x50, null, zamknaCom) < 0)
                {
                    log.zapisz();
                    return -2;
                }
                // The first entry of parametryOdczyt is the status. Only 0 lets the reply be
                // parsed, and anything else returns -4 without parsing.
                if (parametryOdczyt[0].iWartosc == 0)
                {
                    if (analizaDanychFabrycznych() < 0)
                    {
                        log.zapisz();
                        return -3;
                    }
                }
                else
                {
                    log.zapisz();
                    return -4;
                }
            }
            catch (Exception ex)
            {
                ostatniBlad += ex.Message;
                log.zapisz(ex.Message);
                // Leaves the port closed after an exception. The check on IsOpen covers failures
                // that happen before the port is opened.
                if (portCom.IsOpen) portCom.Close();
                return -1;
            }
            log.zapisz();
            return 0;
        }

        #endregion

        #region Metody prywatne

        private Int32 analizaIlosciRekordowArch()
        {
            try
            {
                // Layout: twelve 16-bit little-endian counters in a row, from daneUzytkownikaStart
                // + 2 to + 25. Each one is appended as an INT entry in the order it is read.
                indeks = daneUzytkownikaStart + 2;

                indeks = daneUzytkownikaStart + 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.ZmianKonfiguracjiMetrologicznej;
                // The byte at indeks + 1 is the high byte and the byte at indeks is the low byte.
                // For example 0x34, 0x12 gives 0x1234 = 4660, and the range is 0 to 65535.
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.ZmianKonfiguracjiUzytkownika;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Awarii;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Zdarzen;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Rozliczeniowe;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Roczne;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Miesieczne;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Dobowe;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Godzinne;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Minutowe;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Taryfowe;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = jezyk.Taryfowe;
                p.iWartosc = ((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
            }
            catch (Exception ex)
            {
                // If ramkaOdp is shorter than the layout, its indexer throws and -1 is returned.
                // Entries added before that point stay in parametryOdczyt. The message is appended
                // to ostatniBlad.
                ostatniBlad += ex.Message;
                log.dodajLinie(ex.Message);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Turns the unit and multiplier codes into scale factors and .NET format strings, such as
        /// "f3" for three decimals. Energy depends on jednostka and mnoznik, volume and power
        /// depend on mnoznik only, and temperature is fixed at 0.01. For example jednostka 2 with
        /// mnoznik 2 gives MWh ×0.01 "f2", volume ×0.1 "f1" and power ×0.01 MW "f2".
        /// </summary>
        private void obliczJednostkiMnozniki(Byte jednostka, Byte mnoznik)
        {
            // mnoznik objetości i mocy i temp
            if (jednostka == 0 || jednostka == 1)
            {
                // The energy switches have no default. A jednostka above 2, or a mnoznik above 3,
                // leaves jednostkaEn, mnoznikEn and zaokraglenieEn as an earlier call left them.
                jednostkaEn = (jednostka == 0) ? "GJ" : "GCAL";
                switch (mnoznik)
                {
                    case 0:
                        mnoznikEn = 0.001;
                        zaokraglenieEn = "f3";
                        break;
                    case 1:
                        mnoznikEn = 0.01;
                        zaokraglenieEn = "f2";
                        break;
                    case 2:
                        mnoznikEn = 0.1;
                        zaokraglenieEn = "f1";
                        break;
                    case 3:
                        mnoznikEn = 1;
                        zaokraglenieEn = "f0";
                        break;
                }
            }
            else if (jednostka == 2)
            {
                switch (mnoznik)
                {
                    case 0:
                        jednostkaEn = "kWh";
                        mnoznikEn = 0.1;
                        zaokraglenieEn = "f1";
                        break;
                    case 1:
                        jednostkaEn = "kWh";
                        mnoznikEn = 1;
                        zaokraglenieEn = "f0";
                        break;
                    case 2:
                        jednostkaEn = "MWh";
                        mnoznikEn = 0.01;
                        zaokraglenieEn = "f2";
                        break;
                    case 3:
                        jednostkaEn = "MWh";
                        mnoznikEn = 0.1;
                        zaokraglenieEn = "f1";
                        break;
                }
            }

            // Any mnoznik of 3 or more takes the default branch: volume ×1 with "f0", and power
            // ×0.1 MW with "f1".
            switch (mnoznik)
            {
                case 0:
                    mnoznikObj = 0.001;
                    zaokraglenieObj = "f3";
                    mnoznikMocy = 1;
                    zaokraglenieMocy = "f0";
                    jednostkaMocy = "kW";
                    break;
                case 1:
                    mnoznikObj = 0.01;
                    zaokraglenieObj = "f2";
                    mnoznikMocy = 1;
                    zaokraglenieMocy = "f0";
                    jednostkaMocy = "kW";
                    break;
                case 2:
                    mnoznikObj = 0.1;
                    zaokraglenieObj = "f1";
                    mnoznikMocy = 0.01;
                    zaokraglenieMocy = "f2";
                    jednostkaMocy = "MW";
                    break;
                default:
                    mnoznikObj = 1;
                    zaokraglenieObj = "f0";
                    mnoznikMocy = 0.1;
                    zaokraglenieMocy = "f1";
                    jednostkaMocy = "MW";
                    break;
            }

            mnoznikTemp = 0.01;
        }

        private Int32 analizaKonfPomiaruTemp()
        {
            try
            {
                // In this parser an error replaces ostatniBlad instead of being appended to it.
                indeks = daneUzytkownikaStart + 2;
                // czujniki reads from the indeks set on the line above, so the assignment must
                // come first.
                czujniki();
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                log.dodajLinie(ex.Message);
                return -1;
            }
            return 0;
        }
		
		private void czujniki()
        {
            // Decodes one configuration byte at indeks into two entries and moves indeks past that
            // byte. For example byte 0x05 gives bits 0–1 = 1 (PT500) and bits 2–3 = 1 (four-wire).
            p = new parametrOdczytowy();
            p.nazwa = "Rodzaj czujników temperatury";
            // Codes 2 and 3 match no case, so no sWartosc is assigned for them.
            p.iWartosc = ramkaOdp[indeks] & 0x03;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "PT100";
                    break;
                case 1:
                    p.sWartosc = "PT500";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
            parametryOdczyt.Add(p);

            p = new parametrOdczytowy();
            p.nazwa = "Sposób pomiaru";
            // The first entry reads the same byte without moving. This post-increment reads the
            // byte and then advances indeks by one.
            p.iWartosc = (ramkaOdp[indeks++] & 0x0C) >> 2;
            switch (p.iWartosc)
            {
                case 0:
                    p.sWartosc = "Dwuprzewodowo";
                    break;
                case 1:
                    p.sWartosc = "Czteroprzewodowo";
                    break;
            }
            p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
            parametryOdczyt.Add(p);
        }

        private Int32 analizaKalibracjiPomiaruTemp()
        {
            try
            {
                // Reads 24 little-endian 16-bit points, 48 bytes in all, into kal. kal must hold
                // at least 24 elements or the loop throws and -1 is returned.
                indeks = daneUzytkownikaStart + 2;
                p = new parametrOdczytowy();
                p.nazwa = "Dane kalibracyjne, 24 punkty";
                // The loop uses the shared field i, so i is 24 afterwards.
                for (i = 0; i < 24; i++)
                {
                    kal[i] = (UInt16)((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                    indeks += 2;
                }
                p.iWartosc = 24;
                // A copy of kal is stored, so a later parse that fills kal leaves this value as it is.
                p.Wartosc = kal.Clone();
                p.typWartosci = parametrOdczytowy.TypWartosci.UINT16_TAB;
                parametryOdczyt.Add(p);
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                log.dodajLinie(ex.Message);
                return -1;
            }
            return 0;
        }

        private Int32 analizaOdczytuWartosciKalibracjiPomiaruTemp()
        {
            try
            {
                // Each read gets its own array, so a later read leaves earlier results as they are.
                tabStr = new string[5];

                // Reads five 16-bit values, 10 bytes in all. It also overwrites kal[0] to kal[4],
                // but the copy stored by analizaKalibracjiPomiaruTemp is unaffected.
                indeks = daneUzytkownikaStart + 2;
                p = new parametrOdczytowy();
                p.nazwa = "Wartości kalibracyjne";
                for (i = 0; i < 5; i++)
                {
                    kal[i] = (UInt16)((ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]);
                    // 0, 0xFFFE and 0xFFFD map to fixed texts, and every other value is shown in
                    // decimal. For example bytes FE FF give 0xFFFE and "zwarty", while bytes 10 27
                    // give 10000 and "10000".
                    if (kal[i] == 0)
                        tabStr[i] = "kalibracja trwa";
                    else if (kal[i] == 0xFFFE)
                        tabStr[i] = "zwarty";
                    else if (kal[i] == 0xFFFD)
                        tabStr[i] = "rozwarty";
                    else
                        tabStr[i] = kal[i].ToString();

                    indeks += 2;
                }
                p.iWartosc = 5;
                p.Wartosc = tabStr;
                p.typWartosci = parametrOdczytowy.TypWartosci.STRING_TAB;
                parametryOdczyt.Add(p);
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                log.dodajLinie(ex.Message);
                return -1;
            }
            return 0;
        }

        private Int32 analizaKonfWyswietlania()
        {
            try
            {
                // Layout relative to S = daneUzytkownikaStart + 2: a 32-bit word at S, 16-bit
                // seconds at S+4, the static mask at S+6, seven 16-bit counts from S+10 and five
                // 32-bit masks from S+24. A circuit byte follows at S+44, so 45 bytes are read.
                indeks = daneUzytkownikaStart + 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maska menu głównego";
                // Bits 0–29 form the menu mask. If byte 3 has its top bit set, the shift puts it
                // in the int sign bit, and the mask clears bits 30–31 so the result stays
                // non-negative. For example bytes 01 00 00 C0 give mask 1.
                p.iWartosc = ((ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks]) & 0x3FFFFFFF;
                // NumerWersjiRozkazu is passed to MaskaMenuGlowne together with the mask.
                p.Wartosc = new MaskaMenuGlowne(p.iWartosc, NumerWersjiRozkazu);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_MENU_GL;
                parametryOdczyt.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Wyświetlanie nieznaczących zer liczników";
                // Bits 30 and 31 are read from byte 3 directly, and indeks does not move until
                // both are read. With byte 3 = 0xC0, both flags are 1, giving "Nie wyświetlaj" and
                // "Tak".
                p.iWartosc = (ramkaOdp[indeks + 3] & 0x40) >> 6;
                p.sWartosc = (p.iWartosc == 0) ? "Wyświetlaj" : "Nie wyświetlaj";
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);


                p = new parametrOdczytowy();
                p.nazwa = "Automatyczny powrot do domyslnego stanu menu";
                p.iWartosc = (ramkaOdp[indeks + 3] & 0x80) >> 7;
                p.sWartosc = (p.iWartosc == 0) ? "Nie" : "Tak";
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);

                // Skips the four bytes of the first word to reach the 16-bit return time in
                // seconds.
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Czas automatycznego powrot do domyslnego stanu menu";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.jednostka = "s";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maska wyświetlania grupy statycznej";
                // There is no masking here. A top byte of 0x80 or more gives a negative iWartosc,
                // because the shift lands in the int sign bit. The five archive masks below behave
                // the same way.
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.Wartosc = new Archiwa(p.iWartosc, ArchiwaTyp.statystyczne);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_GRUPY;
                parametryOdczyt.Add(p);

                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. taryfowego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                // Each of the seven counts takes two bytes. Here indeks moves from S+10 up to
                // S+22.
                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. o zmiennym okresie";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. godzinnego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. dobowego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. miesięcznego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. rocznego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maks. liczba wyswietlanych rekordow arch. rozliczeniowego";
                p.iWartosc = (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);

                indeks += 2;
                p = new parametrOdczytowy();
                p.nazwa = "Maska arch zmiennego";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.Wartosc = new Archiwa(p.iWartosc, ArchiwaTyp.statystyczne);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_GRUPY;
                parametryOdczyt.Add(p);

                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Maska arch godzinnego";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.Wartosc = new Archiwa(p.iWartosc, ArchiwaTyp.statystyczne);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_GRUPY;
                parametryOdczyt.Add(p);

                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Maska arch dobowego";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.Wartosc = new Archiwa(p.iWartosc, ArchiwaTyp.statystyczne);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_GRUPY;
                parametryOdczyt.Add(p);

                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Maska arch miesięcznego";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.Wartosc = new Archiwa(p.iWartosc, ArchiwaTyp.statystyczne);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_GRUPY;
                parametryOdczyt.Add(p);

                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Maska arch rocznego";
                p.iWartosc = (ramkaOdp[indeks + 3] << 24) + (ramkaOdp[indeks + 2] << 16) + (ramkaOdp[indeks + 1] << 8) + ramkaOdp[indeks];
                p.Wartosc = new Archiwa(p.iWartosc, ArchiwaTyp.statystyczne);
                p.typWartosci = parametrOdczytowy.TypWartosci.MASKA_GRUPY;
                parametryOdczyt.Add(p);

                // The single byte at S+44 holds one bit per input, and each bit picks circuit 1 or
                // 2. Bit 1 is labelled input 3 and bit 2 is labelled input 2. For example 0x06
                // puts inputs 3 and 2 on circuit 2, and inputs 1 and 4 on circuit 1.
                indeks += 4;
                p = new parametrOdczytowy();
                p.nazwa = "Obieg wejścia 1 ";
                p.iWartosc = ramkaOdp[indeks] & 0x01;
                p.sWartosc = (p.iWartosc == 0) ? "Obieg 1." : "Obieg 2.";
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Obieg wejścia 3 ";
                p.iWartosc = (ramkaOdp[indeks] & 0x02) >> 1;
                p.sWartosc = (p.iWartosc == 0) ? "Obieg 1." : "Obieg 2.";
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Obieg wejścia 2 ";
                p.iWartosc = (ramkaOdp[indeks] & 0x04) >> 2;
                p.sWartosc = (p.iWartosc == 0) ? "Obieg 1." : "Obieg 2.";
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Obieg wejścia 4 ";
                p.iWartosc = (ramkaOdp[indeks] & 0x08) >> 3;
                p.sWartosc = (p.iWartosc == 0) ? "Obieg 1." : "Obieg 2.";
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                log.dodajLinie(ex.Message);
                return -1;
            }
            return 0;
        }

        private Int32 analizaZasilania()
        {
            try
            {
                // Layout from S = daneUzytkownikaStart + 2: a supply byte at S, maximum and
                // current battery hours as 32-bit values at S+1 and S+5, then main and backup
                // voltages as 16-bit values at S+9 and S+11. That is 13 bytes in all.
                indeks = daneUzytkownikaStart + 2;
                p = new parametrOdczytowy();
                p.nazwa = "Zasilanie główne";
                // Bits 0–1 hold codes 0 to 2, which get names. Code 3 gets no sWartosc.
                p.iWartosc = ramkaOdp[indeks] & 0x03;
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = "bateryjne";
                        break;
                    case 1:
                        p.sWartosc = "zasilacz";
                        break;
                    case 2:
                        p.sWartosc = "nie wykryte";
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Zasilanie podtrzymujące";
                // Bits 2–4 give 0 to 7. Codes 0 and 3 both read "bateria AA", and 4 to 7 read
                // "nieznana wartość". For example byte 0x09 gives "zasilacz" as the main supply
                // and code 2, "bateria CR", as the backup. After this read, indeks moves past the
                // byte.
                p.iWartosc = (ramkaOdp[indeks++] & 0x1C) >> 2;
                switch (p.iWartosc)
                {
                    case 0:
                        p.sWartosc = "bateria AA";
                        break;
                    case 1:
                        p.sWartosc = "bateria 1/2 AA";
                        break;
                    case 2:
                        p.sWartosc = "bateria CR";
                        break;
                    case 3:
                        p.sWartosc = "bateria AA";
                        break;
                    default:
                        p.sWartosc = "nieznana wartość";
                        break;
                }
                p.typWartosci = parametrOdczytowy.TypWartosci.IDENT;
                parametryOdczyt.Add(p);

                p = new parametrOdczytowy();
                p.nazwa = "Maks czas pracy baterii";
                p.iWartosc =
                    (ramkaOdp[indeks + 3] << 24) +
                    (ramkaOdp[indeks + 2] << 16) +
                    (ramkaOdp[indeks + 1] << 8) +
                    ramkaOdp[indeks];
                p.jednostka = "h";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 4;

                p = new parametrOdczytowy();
                p.nazwa = "Aktualny czas pracy baterii";
                p.iWartosc =
                    (ramkaOdp[indeks + 3] << 24) +
                    (ramkaOdp[indeks + 2] << 16) +
                    (ramkaOdp[indeks + 1] << 8) +
                    ramkaOdp[indeks];
                p.jednostka = "h";
                p.typWartosci = parametrOdczytowy.TypWartosci.INT;
                parametryOdczyt.Add(p);
                indeks += 4;

                p = new parametrOdczytowy();
                p.nazwa = "Napięcie baterii głównej";
                p.iWartosc =
                    (ramkaOdp[indeks + 1] << 8) +
                    ramkaOdp[indeks];
                // Voltage is held in hundredths of a volt. For example raw 360 gives 3.6 and
                // "3.60". The decimal separator follows the current culture.
                p.dWartosc = p.iWartosc * 0.01;
                p.sWartosc = p.dWartosc.ToString("f2");
                p.jednostka = "V";
                p.typWartosci = parametrOdczytowy.TypWartosci.NAP;
                parametryOdczyt.Add(p);
                indeks += 2;

                p = new parametrOdczytowy();
                p.nazwa = "Napięcie baterii podtrzymującej";
                p.iWartosc =
                    (ramkaOdp[indeks + 1] << 8) +
                    ramkaOdp[indeks];
                p.dWartosc = p.iWartosc * 0.01;
                p.sWartosc = p.dWartosc.ToString("f2");
                p.jednostka = "V";
                p.typWartosci = parametrOdczytowy.TypWartosci.NAP;
                parametryOdczyt.Add(p);
            }
            catch (Exception ex)
            {
                ostatniBlad = ex.Message;
                log.dodajLinie(ostatniBlad);
                return -1;
            }
            return 0;
        }

        private Int32 odczyt(byte rozkaz, List<parametrZapisowy> parametry, Boolean zamknacCom)
        {
            try
            {
                // Return codes: -1 when zapisDanych fails, -3 when the status entry is non-zero,
                // -4 on an exception and 0 on success. No parsing happens here. log.zapisz runs on
                // every path, and an error message is appended to ostatniBlad.
                if (zapisDanych(rozkaz, parametry, zamknacCom) < 0)
                {
                    log.zapisz();
                    return -1;
                }
                else if (parametryOdczyt[0].iWartosc != 0)
                {
                    log.zapisz();
                    return -3;
                }

            }
            catch (Exception ex)
            {
                ostatniBlad += ex.Message;
                log.zapisz(ex.Message);
                if(portCom.IsOpen) portCom.Close();
                return -4;
            }
            log.zapisz();

            return 0;
        }

        private Int32 obliczWartoscMocPrzeplywTempDoZapisu(Double wartosc, Byte typ, Int32 mnoznik)
        {

            // Converts a user value into the integer the device stores. It checks the range by
            // typ, then scales by mnoznik, and the (int) cast truncates toward zero. A range error
            // returns -6, with the text in ostatniBlad and the log. The result passes through the
            // shared field i, so a typ or mnoznik with no case returns whatever i already held.
            switch (typ)
            {
                case 1: //"Wyjście analogowe 1",
                    if (wartosc < 0.0 || wartosc > 65535.0)
                    {
                        ostatniBlad = "Przekroczony zakres mocy wyjścia analogowego 1 (0 - 65535)";
                        log.zapisz(ostatniBlad);
                        return -6;
                    }
                    // For example 123.45 with mnoznik 2 becomes 12345. Codes 0 and 3 both scale by
                    // 10.
                    switch (mnoznik)
                    {
                        case 0:
                        case 3:
                            i = (int)(wartosc * 10);
                            break;
                        case 1:
                            i = (int)(wartosc);
                            break;
                        case 2:
                            i = (int)(wartosc * 100);
                            break;
                    }
                    break;
                case 2: //"Próg taryfy nr ",
                    if (wartosc < 0.0 || wartosc > 65535.0)
                    {
                        ostatniBlad = "Przekroczony zakres progu taryfy 1 (0 - 65535 m3/h)";
                        log.zapisz(ostatniBlad);
                        return -6;
                    }
                    // Each step of the code divides the scale by ten. For example 12.5 m3/h with
                    // mnoznik 1 becomes 1250.
                    switch (mnoznik)
                    {
                        case 0: //m3/h
                            i = (int)(wartosc * 1000);
                            break;
                        case 1: //m3/h
                            i = (int)(wartosc * 100);
                            break;
                        case 2: //m3/h
                            i = (int)(wartosc * 10);
                            break;
                        case 3: //m3/h
                            i = (int)(wartosc);
                            break;
                    }
                    break;
                case 3: //"Próg alarmu niskiej temperatury",
                case 4: //"Próg alarmu wysokiej temperatury",
                case 5: //"Granica wykrywania pracy zastygłej"
                    // Temperatures from 1 to 180 are stored in tenths. For example 55.5 becomes
                    // 555.
                    if (wartosc < 1.0 || wartosc > 180.0)
                    {
                        ostatniBlad = "Przekroczony zakres progu taryfy 1 (1 - 180 C)";
                        log.zapisz(ostatniBlad);
                        return -6;
                    }
                    i = (int)(wartosc * 10);
                    break;
                case 0: //"Wejście impulsowe",
                    // The pulse input value is only truncated and has no range check.
                    i = (int)wartosc;
                    break;
            }
            return i;
        }

        /// <summary>
        /// Wysyła pakiet testowy o stałej zawartości danych.
        /// </summary>
        /// <returns></returns>
        public string test()
        {
            try
            {
                #region pakiet: 4d 14 01 00 16
                // Opens the port, sends a fixed five-byte frame, collects the reply into ramkaOdp
                // and a hex dump in sb, then closes the port. Open throws on a port that is
                // already open, and the last handler below catches that.
                portCom.Open();

                ramkaPyt[0] = 0x4d;
                ramkaPyt[1] = 0x14;
                ramkaPyt[2] = 0x01;
                ramkaPyt[3] = 0;
                ramkaPyt[4] = 0x16;

                portCom.Write(ramkaPyt, 0, 5);
                

                // Both buffers are cleared, so ramkaOdp and the dump hold only this reply.
                ramkaOdp.Clear();
                sb.Remove(0, sb.Length);
                // ReadByte waits up to ReadTimeout for each byte. The loop ends when ReadByte
                // returns -1 or when no byte arrives in time and TimeoutException is thrown. Both
                // paths return the dump, and {0:x} writes lowercase hex without padding, so 0x0D
                // becomes "d ".
                while ((i = portCom.ReadByte()) > -1)
                {
                    sb.AppendFormat("{0:x} ", i);
                    ramkaOdp.Add((byte)i);
                }

                portCom.Close();
                sb.Append("\nPobieranie danych zakończone znakiem końca buforu");
                return sb.ToString();
                #endregion
            }
            catch (TimeoutException ex)
            {
                portCom.Close();

                sb.AppendFormat("\nPobieranie danych zakończone ({0})", ex.Message);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Any other error returns only the exception message, and the bytes gathered in sb
                // so far are not returned.
                portCom.Close();

                return ex.Message;
            }
        }

        public void UstawJezyk(string nowyJezyk)
        {
            // The comparison is exact and case-sensitive. Any other value, including "EN" or null,
            // selects "pl".
            if (nowyJezyk == "pl" || nowyJezyk == "en")
                jezyk.Ustaw(nowyJezyk);
            else
                jezyk.Ustaw("pl");
        }

        #endregion
    }
}
