/*
 * Maps four command names to fixed integer codes of type int.
 */
namespace DalvoVex.Bootstrapper {
    /// <summary>
    /// Pola rozkazwów
    /// </summary>
    enum Polecenia :int {
        ZapisDoPamieci = 18,
        OdczytPamieci = 20,
        Zakoncz = 50,
        ZaladujPC = 26,
    }
}
