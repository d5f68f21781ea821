namespace DalvoVex.Bootstrapper {
    /// <summary>
    /// Interface do implementacji drivera komunikacyjnego.
    /// </summary>
    public interface IKomunikacja {

        /// <summary>
        /// Nawiązanie połączenia z odleglym urządzeniem
        /// </summary>
        /// <returns>Status połączenia</returns>
        /// <see cref="Bootstrapper.Status"/>
        Status Polacz();

        /// <summary>
        /// Wysłanie wiadomości przez medium komunikacyjne
        /// </summary>
        /// <param name="dane">Tablica danych do wysłania</param>
        /// <returns>Rezultat wykonania żądania</returns>
        Status Wyslij(byte[] dane);

        /// <summary>
        /// Odebranie wiadomości konrolnej (bajt kontrolny np. ACK/NAK/EOT/ENQ/DLE) z medium komunikacyjnego
        /// </summary>
        /// <returns>Rezultat odbioru danych</returns>
        Status Odbierz();

        /// <summary>
        /// Metoda odbierająca wiadomość kontrolną
        /// </summary>
        /// <param name="oczekiwanyZnak">Oczekiwany znak (byte[1])</param>
        /// <returns>Rezultat poprawności odebranego znaku</returns>
        Status Odbierz(byte[] oczekiwanyZnak);

        /// <summary>
        /// Ustawienie parametrów obiektu komunikacyjnego
        /// </summary>
        /// <param name="parametry">Obiekt zawierający parametry komunikacyjne</param>
        /// <see cref="Bootstrapper.KonfiguracjaSieciowa"/>
        /// <see cref="Bootstrapper.KonfiguracjaRS485"/>
        /// <see cref="Bootstrapper.KonfiguracjaRS232"/>
        void Ustaw(object parametry);

        /// <summary>
        /// Zamknięcie połączenia z urządzeniem
        /// </summary>
        void Zamknij();

        /// <summary>
        /// Metoda informująca o statusie połączenia z medium komunikacyjnym
        /// </summary>
        bool Otwarte();
    }
}
