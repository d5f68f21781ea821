using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace DalvoVex.Bootstrapper
{
    /// <summary>
    /// Master side of the meter's serial bootloader. Each command frame is laid out as: start byte
    /// 0x80, command code, 2-byte little-endian length, payload, then a little-endian CRC16 over
    /// all the bytes that come before it.
    /// </summary>
    public class Bootstrapper
    {
        /// <summary>
        /// 0x90 confirms that a command was executed and 0xA0 rejects it. These are the bytes the
        /// receive waits for on write and end commands.
        /// </summary>
        readonly byte[] znakiPotwierdzeniaACK = { 0x90, 0xA0 };


        /// <summary>
        /// The upper bound used by AdresPoczatkowyPoprawny. It stays 0 until it is set, and with 0
        /// no address passes the check.
        /// </summary>
        public int RozmiarPamieciFlash;

        private List<byte> polecenie;

        IKomunikacja komunikacja;
        Status status;
        private Logi log;
        int i;

        /// <summary>
        /// konstruktor
        /// </summary>
        /// <param name="portCom"></param>
        /// <param name="optoZlacze">true - we/wy na złączu optycznym; false - we/wy inne (RS485)</param>
        public Bootstrapper(SerialPort portCom, bool optoZlacze)
        {
            komunikacja = new KomunikacjaCom(portCom);
            komunikacja.Ustaw(optoZlacze);
            // The 12 is only an initial capacity. Write frames grow past it with their payload.
            polecenie = new List<byte>(12);
            log = new Logi("Log\\Bootstrapper.log");
        }

        /// <summary>
        /// zakończenie obsługi i załadowanie programu z wybranego adresu
        /// </summary>
        /// <param name="adresPoczatkowy"></param>
        /// <param name="zamknijPortCom">true - zamknij połączenie</param>
        /// <returns></returns>
        public Status ZaladujPC(uint adresPoczatkowy, bool zamknijPortCom)
        {
            log.dodajLinie("Bootsrapper.ZaladujPC() start...");
            if (!AdresPoczatkowyPoprawny(adresPoczatkowy))
                return new Status(false, "Bootsrapper.zaladujPC(): adres początkowy poza dopuszczalnym zakresem");
            // ZaladujPC and Zakoncz expect only an ACK byte, with no framed reply. After they
            // succeed, the device leaves the bootloader.
            return ObsluzPolecenie(Polecenia.ZaladujPC, adresPoczatkowy, null, 0 , zamknijPortCom);
        }

        /// <summary>
        /// zakończenie obsługi i załadowanie aplikacki aktualnym adresem PC
        /// </summary>
        /// <param name="zamknijPortCom">true - zamknij połączenie</param>
        /// <returns></returns>
        public Status Zakoncz(bool zamknijPortCom)
        {
            log.dodajLinie("Bootsrapper.Zakoncz() start...");
            return ObsluzPolecenie(Polecenia.Zakoncz, 0, null, 0, zamknijPortCom);
        }

        /// <summary>
        /// zapisanie danych do pamięci FLASH
        /// </summary>
        /// <param name="adresPoczatkowy"></param>
        /// <param name="dane"></param>
        /// <param name="zamknijPortCom">true - zamknij połączenie</param>
        /// <returns></returns>
        public Status ZapisPamieci(uint adresPoczatkowy, byte[] dane, bool zamknijPortCom)
        {
            log.dodajLinie("Bootsrapper.ZapisPamieci() start...");
            if (!AdresPoczatkowyPoprawny(adresPoczatkowy))
                return new Status(false, "Bootsrapper.ZapisPamieci() Adres początkowy poza dopuszczalnym zakresem");
            // The address is checked, but the data length is not checked against the flash size. A
            // null dane throws in ZlozRozkaz.
            return ObsluzPolecenie(Polecenia.ZapisDoPamieci, adresPoczatkowy, dane, 0, zamknijPortCom);
        }

        /// <summary>
        /// odczyt danych z pamięci FLASH
        /// </summary>
        /// <param name="adresPoczatkowy"></param>
        /// <param name="dlugoscDanych"></param>
        /// <param name="zamknijPortCom">true - zamknij połączenie</param>
        /// <returns>Status.Wartosc = false : odczyt nieudany</returns>
        public Status OdczytPamieci(uint adresPoczatkowy, UInt16 dlugoscDanych, bool zamknijPortCom)
        {
            log.dodajLinie("Bootsrapper.OdczytPamieci() start...");
            if (!AdresPoczatkowyPoprawny(adresPoczatkowy))
                return new Status(false, "");

            return ObsluzPolecenie(Polecenia.OdczytPamieci, adresPoczatkowy, null, dlugoscDanych, zamknijPortCom);
        }

        /// <summary>
        /// zamknięcie połączenia 
        /// </summary>
        public void ZamknijPolaczenie()
        {
            komunikacja.Zamknij();
        }

        /// <summary>
        /// obsługa polecenia w trybie Master 
        /// </summary>
        /// <param name="rozkaz"></param>
        /// <param name="adresPoczatkowy"></param>
        /// <param name="dane"></param>
        /// <param name="dlugoscDanych"></param>
        /// <param name="zamknijPort"></param>
        /// <returns></returns>
        private Status ObsluzPolecenie(Polecenia rozkaz, uint adresPoczatkowy, byte[] dane, UInt16 dlugoscDanych, Boolean zamknijPort)
        {
            // Connects lazily. An open port is reused across calls until zamknijPort is true.
            if (!komunikacja.Otwarte())
            {
                status = komunikacja.Polacz();
                if (!status.Wartosc)
                    return status;
            }

            //złóż rozkaz -> w lokalnej zmiennej
            ZlozRozkaz(rozkaz, adresPoczatkowy, dlugoscDanych, dane);

            //wyślij rozkaz
            status = komunikacja.Wyslij(polecenie.ToArray());
            if (!status.Wartosc)
            {
                if (zamknijPort)
                    komunikacja.Zamknij();
                return status;
            }

            //odbierz odpowiedź
            if (rozkaz == Polecenia.ZapisDoPamieci || rozkaz == Polecenia.Zakoncz)
                status = komunikacja.Odbierz(znakiPotwierdzeniaACK);
            else
                status = komunikacja.Odbierz();
            if (!status.Wartosc)
            {
                if (zamknijPort)
                    komunikacja.Zamknij();
                return status;
            }

            //analiza odpowiedzi
            status = AnalizaOdpowiedzi(status.Dane, rozkaz, dlugoscDanych);

            if (zamknijPort)
                komunikacja.Zamknij();

            return status;
        }

        /// <summary>
        /// metoda składa polecenie
        /// </summary>
        /// <param name="kodRozkazu"></param>
        /// <param name="adresPoczatkowy"></param>
        /// <param name="dlugoscObszaru"></param>
        /// <param name="dane"></param>
        private void ZlozRozkaz(Polecenia kodRozkazu, uint adresPoczatkowy, UInt16 dlugoscObszaru, byte[] dane)
        {
            polecenie.Clear();

            polecenie.Add(0x80);                                    //bajt startu
            polecenie.Add((byte)kodRozkazu);                        //kod rozkazu

            //długość danych
            if (kodRozkazu == Polecenia.OdczytPamieci)
                i = 6;
            else
                if (kodRozkazu == Polecenia.ZapisDoPamieci)
                    i = 4 + dane.Length;
                else
                    if (kodRozkazu == Polecenia.Zakoncz)
                        i = 0;
                    else
                        if (kodRozkazu == Polecenia.ZaladujPC)
                            i = 4;
                        else
                    i = 6 + dlugoscObszaru;
            polecenie.Add((byte)(i & 0x00FF));                      //DLU
            polecenie.Add((byte)((i & 0xFF00) >> 8));               //DLU

            if (kodRozkazu == Polecenia.OdczytPamieci || kodRozkazu == Polecenia.ZapisDoPamieci
                || kodRozkazu == Polecenia.ZaladujPC)
            {                                          //adres dla rozkazów odczytu i zapisu
                polecenie.Add((byte)(adresPoczatkowy & 0x000000FF));
                polecenie.Add((byte)((adresPoczatkowy & 0x0000FF00) >> 8));
                polecenie.Add((byte)((adresPoczatkowy & 0x00FF0000) >> 16));
                polecenie.Add((byte)((adresPoczatkowy & 0xFF000000) >> 24));
            }
            if (kodRozkazu == Polecenia.OdczytPamieci)              //dla rozkazu odczytu
            {
                polecenie.Add((byte)(dlugoscObszaru & 0x00FF));     //długość danych
                polecenie.Add((byte)((dlugoscObszaru & 0xFF00) >> 8));
            }
            if (kodRozkazu == Polecenia.ZapisDoPamieci)             //dla rozkazu zapisu
            {
                for (i = 0; i < dane.Length; i++)                   //dane
                    polecenie.Add(dane[i]);
            }

            // The CRC covers the start byte through the end of the payload, and its low byte is
            // sent first.
            i = CRC.crc16(polecenie, 0, polecenie.Count); //crc
            polecenie.Add((byte)(i & 0x00FF));
            polecenie.Add((byte)((i & 0xFF00) >> 8));
        }

        /// <summary>
        /// analiza odpowiedzi
        /// </summary>
        /// <param name="odpowiedz"></param>
        /// <param name="polecenie"></param>
        /// <param name="dlugoscDanychSpodziewana"></param>
        /// <returns></returns>
        private Status AnalizaOdpowiedzi(byte[] odpowiedz, Polecenia polecenie, UInt16 dlugoscDanychSpodziewana)
        {
            Status status = new Status(false, "Bootstrapper.AnalizaOdpowiedzi(): ");

            // These commands carry no length to check, so the first 0x90 or 0xA0 found anywhere in
            // the reply decides the result.
            if (polecenie == Polecenia.ZapisDoPamieci || polecenie == Polecenia.ZaladujPC 
                || polecenie == Polecenia.Zakoncz)
            {
                //brak informacji o DLU spodziewanej
                for (i = 0; i < odpowiedz.Length; i++)              //szukam wskazanych kodów
                {
                    if (odpowiedz[i] == 0x90)           //potwierdzenie wykonania rozkazu
                    {
                        log.zapisz("Polecenie " + polecenie + " odebrane i wykonane pozytywnie");
                        status.Wartosc = true;
                        return status;
                    }

                    if (odpowiedz[i] == 0xA0)           //rozkaz nieobsługiwany
                    {
                        status.Opis += "Błąd ramki, nie obsługiwany rozkaz, wykonanie rozkazu zakończone klęską!";
                        log.zapisz(status.Opis);
                        return status;
                    }
                }
                status.Opis += "Brak informacji zwrotnej o wykonaniu polecenia.";
                return status;
            }

            //szukam bajtu startu
            for (i = 0; i < odpowiedz.Length; i++)
            {
                if (odpowiedz[i] == 0x80)
                    break;
            }

            if (i == odpowiedz.Length)
            {
                status.Opis += "Brak bajtu startu w odpowiedzi!";
                log.zapisz(status.Opis);
                return status;
            }

            // The frame from the start byte on must hold the command, the two length bytes, the
            // data they count and the CRC.
            if (i + 4 > odpowiedz.Length || i + 6 + odpowiedz[i + 2] + (odpowiedz[i + 3] << 8) > odpowiedz.Length)
            {
                status.Opis += "Odpowiedź niepełna!";
                log.zapisz(status.Opis);
                return status;
            }

            if (odpowiedz[i + 1] != (byte)polecenie)
            {
                status.Opis += "Oczekiwano odpowiedzi na polecenie " + polecenie + ", " +
                    "a otrzymano na polecenie " + odpowiedz[i + 1].ToString("X2");
                log.zapisz(status.Opis);
                return status;
            }

            var dlugoscDanych = odpowiedz[i + 2] + (odpowiedz[i + 3] << 8);
            if (polecenie == Polecenia.OdczytPamieci)
            {
                // A reply with a length other than the requested one is refused.
                if (dlugoscDanych != dlugoscDanychSpodziewana)
                {
                    status.Opis += "Długość danych w odpowiedzi jest inna od długości pytanej!";
                    log.zapisz(status.Opis);
                    return status;
                }
            }
            else
            {
                if (dlugoscDanych != 1)
                {
                    status.Opis += "Długość danych w odpowiedzi jest różna od 1!";
                    log.dodajLinie(status.Opis);
                }
            }

            // The CRC sits right after the data and covers the bytes from the start byte up to the
            // end of the data. For example, 2 data bytes starting at i=0 put the CRC at offsets 6
            // and 7.
            var crc = odpowiedz[i + dlugoscDanych + 4] + (odpowiedz[i + dlugoscDanych + 5] << 8);
            if (crc != CRC.crc16(odpowiedz, i, dlugoscDanych + 4))
            {
                // This uses = rather than +=, so the method-name prefix is dropped from the
                // message.
                status.Opis = "Niepoprawne crc w odpowiedzi!";
                log.zapisz(status.Opis);
                return status;
            }

            //skopiuj dane
            var dane = new byte[dlugoscDanych];
            for (var j = 0; j < dlugoscDanych; j++)
                dane[j] = odpowiedz[i + 4 + j];
            status.Dane = dane;
            status.Wartosc = true;
            status.Opis += "Analiza Ok.";
            log.zapisz(status.Opis);
            return status;
        }

        /// <summary>
        /// metoda sprawdza czy adres zawiera się w dopuszczalnym zakresie
        /// </summary>
        /// <param name="adresPoczatkowy"></param>
        /// <returns></returns>
        private bool AdresPoczatkowyPoprawny(uint adresPoczatkowy)
        {
            // A uint can never be less than 0, so only the upper bound matters. An address equal
            // to RozmiarPamieciFlash is already outside the memory.
            if (adresPoczatkowy < 0 || adresPoczatkowy >= RozmiarPamieciFlash)
            {
                log.zapisz("Bootsrapper.AdresPoczatkowyPoprawny(): adres początkowy poza dopuszczalnym zakresem");
                return false;
            }
            return true;
        }
    }
}
