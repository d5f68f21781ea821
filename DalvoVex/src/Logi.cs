using System;
using System.Collections.Generic;
using System.Text;
using System.IO;


namespace DalvoVex
{
    /// <summary>
    /// Buffers timestamped lines in memory and appends them to the file named at construction only
    /// when zapisz is called.
    /// </summary>
    internal class Logi
    {
        private StreamWriter plik;
        private StringBuilder sb;
        public bool Aktywne;
        string nazwaPliku;

        public Logi(string plikNazwa)
        {
            nazwaPliku = plikNazwa;
            Aktywne = true;
            sb = new StringBuilder();
        }
        public void dodajLinie(String s)
        {
            // Each line is prefixed with the local time in the current culture's default format.
            sb.AppendLine(System.DateTime.Now.ToString() + " " + s);
        }
        public void czysc()
        {
            sb.Remove(0, sb.Length);
        }
        public int zapisz()
        {
            try
            {
                if (Aktywne)
                {
                    // The file is reopened in append mode on every save and closed afterwards, so
                    // no handle stays open between saves.
                    plik = new StreamWriter(nazwaPliku, true);
                    plik.AutoFlush = true;
                    plik.Write(sb.ToString());
                    plik.WriteLine();
                    // The buffer is cleared only after a successful write, so a failed save keeps
                    // the pending lines.
                    sb.Remove(0, sb.Length);
                    plik.Close();
                }
            }

            catch (Exception e)
            {
                return zapiszBlad(e);
            }
            return 0;
        }
        /// <summary>
        /// Zapisuje do pliku nie korzystajac z zapisania lini komentarza
        /// </summary>
        /// <param name="s">Linia do zapisania w pliku</param>
        /// <returns>0: zapis udany, -1: wystąpił wyjątek</returns>
        public int zapisz(string s)
        {
            try
            {
                if (Aktywne)
                {
                    sb.AppendLine(System.DateTime.Now.ToString() + " " + s);
                    plik = new StreamWriter(nazwaPliku, true);
                    plik.AutoFlush = true;
                    plik.Write(sb.ToString());
                    // WriteLine of NewLine ends with two line breaks, leaving a blank line after
                    // each entry.
                    plik.WriteLine(plik.NewLine);
                    plik.Close();
                    sb.Remove(0, sb.Length);
                }

            }

            catch (Exception e)
            {
                return zapiszBlad(e);
            }
            return 0;
        }
        /// <summary>
        /// After a failed save: writes the pending lines and the error text, then clears the
        /// buffer, so these lines are not written again on the next save. plik is null when the
        /// first save could not open the file; when the file cannot be opened here either, the
        /// lines stay in the buffer for a later save. Returns -1.
        /// </summary>
        private int zapiszBlad(Exception e)
        {
            plik?.Close();
            try
            {
                plik = new StreamWriter(nazwaPliku, true);
                plik.AutoFlush = true;
                sb.AppendLine("Błąd zapisu do pliku!\n" + e.Message);
                plik.Write(sb.ToString());
                plik.Close();
                sb.Remove(0, sb.Length);
            }
            catch (Exception) { }
            return -1;
        }
        public void zamknij()
        {
            if(plik!=null)
                plik.Close();
        }
        public void Otworz()
        {
            plik = new StreamWriter(nazwaPliku, true);
            plik.AutoFlush = true;
        }

    }
}
