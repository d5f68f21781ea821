/*
 * Wraps a SerialPort for the IKomunikacja interface: Polacz opens it, Wyslij writes a byte array,
 * Odbierz reads until the read timeout or an expected byte arrives, and Zamknij closes it. Each
 * call reports through a Status and writes to the log. When OptoZlacze is set, every send is first
 * passed through OptoBudzenie, which sends a wake-up burst with parity switched to None. The burst
 * goes out only if the time since ostatniaTransmisja exceeds a baud-dependent gap. Sends and
 * receives both refresh that timestamp, so together they decide whether the next send needs
 * waking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

using System.Threading;


namespace DalvoVex.Bootstrapper
{
    /// <summary>
    /// Komunikacja poprzez port szeregowy
    /// </summary>
    internal class KomunikacjaCom : IKomunikacja
    {
        /// <summary>
        /// Informacja czy komunikacja odbywa się poprzez złącze optyczne
        /// </summary>
        public bool OptoZlacze;
        /// <summary>
        /// Time of the last send or receive attempt. It starts at DateTime.MinValue, so the first
        /// optical send always passes the idle check in OptoBudzenie.
        /// </summary>
        DateTime ostatniaTransmisja; 
        SerialPort portCom;
        Logi logi;
        /// <summary>
        /// Receive buffer reused by both Odbierz overloads and cleared at the start of each. Its
        /// contents are handed out as a ToArray copy in Status.Dane, never as this list.
        /// </summary>
        List<byte> odpowiedz;
        /// <summary>
        /// Last value returned by ReadByte, kept as a field so the lambda in Odbierz(byte[])
        /// compares against the byte just read.
        /// </summary>
        int dana;
        #region konstruktory
        public KomunikacjaCom(SerialPort com)
        {
            portCom = com;
            logi = new Logi("Log\\Bootstrapper.log");
            odpowiedz = new List<byte>();
        }
        #endregion

        /// <summary>
        /// Metoda sprawdza czy port szeregowy otwarty pozytywnie.
        /// </summary>
        /// <returns> Otwarty [true] / Zamknięty [false] </returns>
        public bool Otwarte()
        {
            return portCom.IsOpen;
        }

        /// <summary>
        /// Metoda otwiera pozytywnie port szeregowy.
        /// </summary>
        /// <returns>Opis błędu</returns>
        public Status Polacz()
        {
            try
            {
                portCom.Open();
            }
            catch (Exception ex)
            {
                // The exception message is both logged and returned as the Status description.
                logi.zapisz("Polacz(): " + ex.Message);
                return new Status(false, ex.Message);
            }
            return new Status(true, "Polacz() Ok (" + portCom.PortName + ", " + portCom.BaudRate + "," + portCom.Parity + ").");
        }

        /// <summary>
        /// Metoda wysyła określoną ilość danych poprzez  port szeregowy.
        /// </summary>
        /// <param name="dane">Tablica z danymi do transmisji.</param>
        /// <returns>Sygnalizuje ewentualny wyjątek.</returns>
        public Status Wyslij(byte[] dane)
        {
            Status status = new Status();
            try
            {
                // The port is not opened here; it must already be open, through Polacz or an open
                // port passed to Ustaw.
                if (!portCom.IsOpen)
                {
                    status.Wartosc = false;
                    status.Opis = "Wyslij(): port com zamknięty!";
                    logi.zapisz(status.Opis);
                    return status;
                }

                // The wake-up is attempted before every send but only transmits when the line has
                // been idle long enough.
                if (OptoZlacze)
                    OptoBudzenie();
                portCom.Write(dane, 0, dane.Length);
            }
            catch (Exception ex)
            {
                // The timestamp is refreshed even after a failed write, which delays the next
                // optical wake-up.
                ostatniaTransmisja = DateTime.Now;
                status.Wartosc = false;
                status.Opis = "Wyslij(): " + ex.Message;
                logi.zapisz(status.Opis);
                return status;
            }
            ostatniaTransmisja = DateTime.Now;
            logi.zapisz("Wyslij() Ok.");
            return status;
        }
        /// <summary>
        /// Metoda pobiera dane z szeregowego bufora odbiorczego.
        /// </summary>
        /// <returns>Tablica bajtów</returns>
        public Status Odbierz()
        {
            Status status = new Status();
            try
            {
                odpowiedz.Clear();
                // SerialPort.ReadByte blocks up to ReadTimeout and then throws TimeoutException,
                // so this loop normally ends in the timeout handler below, which is the usual
                // success path.
                while ((dana = portCom.ReadByte()) >= 0)
                {
                    odpowiedz.Add((byte)dana);
                }
                ostatniaTransmisja = DateTime.Now;
                status.Dane = odpowiedz.ToArray();
                logi.zapisz("Odbierz(): odebrano " + odpowiedz.Count);
                return status;
            }
            catch (TimeoutException)
            {
                // A timeout after some bytes counts as a complete reply. A timeout with no bytes
                // is reported as "brak danych", with Dane null and Wartosc false.
                if (odpowiedz.Count > 0)
                {
                    ostatniaTransmisja = DateTime.Now;
                    status.Dane = odpowiedz.ToArray();
                    logi.zapisz("Odbierz(): odebrano " + odpowiedz.Count);
                    return status;
                }
                else
                {
                    status.Dane = null;
                    status.Opis = "Odbierz(): brak danych!";
                    logi.zapisz(status.Opis);
                    status.Wartosc = false;
                    return status;
                }
            }
            catch (Exception ex)
            {
                // Any other read error still returns the bytes received so far, with Wartosc
                // false.
                ostatniaTransmisja = DateTime.Now;

                status.Dane = odpowiedz.ToArray();
                status.Wartosc = false;
                status.Opis = "Odbierz(): " + ex.Message;
                logi.zapisz(status.Opis);
                return status;
            }
        }
        /// <summary>
        /// Metoda pobiera dane z szeregowego bufora odbiorczego.
        /// </summary>
        /// <returns>Tablica bajtów</returns>
        public Status Odbierz(byte[] oczekiwanyZnak)
        {
            Status status = new Status();
            try
            {
                odpowiedz.Clear();
                while ((dana = portCom.ReadByte()) >= 0)
                {
                    odpowiedz.Add((byte)dana);
                    // Stops at the first byte equal to any entry of oczekiwanyZnak and includes
                    // that byte in Dane. For example, with {0x16}, receiving 4D 81 16 returns
                    // those three bytes without waiting for the timeout.
                    if (oczekiwanyZnak.Any(t => dana == t))
                    {
                        status.Dane = odpowiedz.ToArray();
                        return status;
                    }
                }
                ostatniaTransmisja = DateTime.Now;
                status.Dane = odpowiedz.ToArray();
                logi.zapisz("Odbierz(): odebrano " + odpowiedz.Count);
                return status;
            }
            catch (TimeoutException)
            {
                if (odpowiedz.Count > 0)
                {
                    ostatniaTransmisja = DateTime.Now;
                    status.Dane = odpowiedz.ToArray();
                    logi.zapisz("Odbierz(): odebrano " + odpowiedz.Count);
                    return status;
                }
                else
                {
                    status.Dane = null;
                    status.Opis = "Odbierz(): brak danych!";
                    logi.zapisz(status.Opis);
                    status.Wartosc = false;
                    return status;
                }
            }
            catch (Exception ex)
            {
                ostatniaTransmisja = DateTime.Now;

                status.Dane = odpowiedz.ToArray();
                status.Wartosc = false;
                status.Opis = "Odbierz(): " + ex.Message;
                logi.zapisz(status.Opis);
                return status;
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the argument. A SerialPort replaces the port used by
        /// every method, a bool sets OptoZlacze, and any other type is ignored.
        /// </summary>
        public void Ustaw(object portParametry)
        {
            /*Jeżeli przekazane parametry na wejściu to obiekt typu SerialPort
             tj. już otwarty port szeregowy będzie kontynuował transmisję*/
            if (portParametry is SerialPort)
                portCom = (SerialPort)portParametry;
            /*Jeżeli przekazane parametry na wejściu to obiekt typu bool
             tj. informacja czy komunikacja odbywa się poprzez złącze optyczne*/
            if (portParametry is bool)
                OptoZlacze = (bool)portParametry;
        }
        /// <summary>
        /// Metoda zamyka port szeregowy jeżeli jest otwarty.
        /// </summary>
        public void Zamknij()
        {
            if (portCom.IsOpen)
                portCom.Close();
        }
        /// <summary>
        /// Metoda budzi opto złącze o określonej parzystości, a następnie przywraca parzystość aby kontynuować transmisję.
        /// </summary>
        private void OptoBudzenie()
        {
            //Zapisanie obecnej parzystości
            Parity parzystoscTmp = portCom.Parity;
            // The burst length is the number of 10-bit characters that fit in 2.1 s. At 9600 baud
            // that is 2.1 / (10 / 9600) = 2016 bytes of 0x55.
            try
            {
                //Obliczenie długości ciągu budzącego wynikającej z max. czas reakcji na sygnały dostarczone poprzez opto złącze
                int dlugoscOpto = (int)(2.1 / (10.0 / portCom.BaudRate));
                //Zainicjowanie odpowiedniej ilości bajtów
                byte[] budzik = new byte[dlugoscOpto];
                //Powielenie znaku budzącego
                for (int i = 0; i < dlugoscOpto; i++)
                    budzik[i] = 0x55;
                //Jeżeli złącze nie jest otwarte to je otwórz
                if (!portCom.IsOpen)
                    portCom.Open();
                //Jeżeli od ostatniej transmisji minął czas 320 znaków, ustaw odpowiednią parzystość i wyślij ciąg
                if ((DateTime.Now - ostatniaTransmisja).TotalMilliseconds > (int)(1000.0 / portCom.BaudRate * 320))
                {
                    // Reached only when the idle time exceeds (int)(1000 / BaudRate * 320) ms,
                    // which is 33 ms at 9600 baud. Parity is set to None just for the burst.
                    portCom.Parity = Parity.None;
                    DateTime poczatekBudzenia = DateTime.Now;
                    portCom.Write(budzik, 0, dlugoscOpto);
                    DateTime koniecBudzenia = DateTime.Now;
                    // The first sleep pads the burst to 2100 ms, counting the time Write took. The
                    // second adds (int)(1000 / BaudRate * 33) + 1 ms, which is 4 ms at 9600 baud,
                    // before parity is restored.
                    Thread.Sleep(2100 - (int)(koniecBudzenia - poczatekBudzenia).TotalMilliseconds);
                    Thread.Sleep((int)(1000.0 / portCom.BaudRate * 33) + 1);
                    //Przywrócenie parzystości do stanu poprzedniego po opto budzeniu
                    portCom.Parity = parzystoscTmp;
                }
            }
            catch (Exception ex)
            {
                // On any failure the port is closed and its parity restored. Refreshing the
                // timestamp makes a send within the idle threshold skip the burst.
                logi.dodajLinie(ex.Message);
                portCom.Close();
                portCom.Parity = parzystoscTmp;
                ostatniaTransmisja = DateTime.Now;
            }
        }
    }
}
