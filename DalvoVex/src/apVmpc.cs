using System;

namespace DalvoVex
{
    /// <summary>
    /// Klasa do szyfrowania/deszyfrowania za pomocą algorytmu VMPC
    /// </summary>
    /// <remarks>Klasa odpowiedzialnan jest za:
    ///	- szyfrowanie i deszyfrowanie rozkazów i komunikatów
    /// </remarks>
    internal class apVmpc
    {
        #region PrivateFields
        /// <summary>
        /// Klucz 16-bajtowy
        /// </summary>
        private byte[] key = new byte[16];
        /// <summary>
        /// Tablica permutacji
        /// </summary>
        private byte[] P = new byte[256];
        /// <summary>
        /// Skalowana wartość do algorytmu
        /// </summary>
        private byte s = 0;
        #endregion

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        public apVmpc()
        {
        }
        #region PrivateMethods
        /// <summary>
        /// Metoda tworzy tablicę permutacji
        /// </summary>
        /// <param name="M">Tablica permutacji</param>
        private void initP(byte[] M)
        {
            // Identity start: entry i holds i, so the key rounds always begin from the same
            // permutation.
            for (int i = 0; i < 256; i++)
            {
                M[i] = (byte)i;
            }
        }
        /// <summary>
        /// Runda inicjalizacji tablicy permutacji P
        /// </summary>
        /// <param name="M">Tablica do inicjacji (klucz)</param>
        /// <param name="m">Długość klucza</param>
        private void KSARound(byte[] M, int m)
        {
            // Runs 768 steps, three full passes over the 256 entries; the key byte index n % m
            // wraps, so a key of any nonzero length is cycled through.
            int n = 0;
            byte b = 0;
            while (n < 768)
            {
                b = (byte)(n % 256);
                // s is a field and is not reset here, so its value carries over from the previous
                // round and later into crypt.
                s = P[(s + P[b] + M[n % m]) % 256];
                // Swap P[b] and P[s]; P stays a permutation of 0..255 after every step.
                byte temp = P[b];
                P[b] = P[s];
                P[s] = temp;
                n++;
            }
        }
        #endregion
        #region PublicMethods
        /// <summary>
        /// Metoda wywołuje metody używane do obliczenia tablicy permutacji
        /// </summary>
        /// <param name="key">Klucz algorytmu</param>
        /// <param name="pIVect">Wektor wejściowy</param>
        public void setupKSA(byte[] key, byte[] pIVect)
        {
            // s and P are reset first so the same key and vector always give the same starting
            // state.
            s = 0;
            initP(P);
            KSARound(key, key.Length);
            // The vector round follows the key round; swapping the order gives a different
            // permutation.
            KSARound(pIVect, pIVect.Length);
        }
        /// <summary>
        /// Metoda wywołuje metody używane do obliczenia tablicy permutacji i kolejności klucza
        /// </summary>
        /// <param name="key">Klucz algorytmu</param>
        /// <param name="pIVect">Wektor wejściowy</param>
        public void setupKSA3(byte[] key, byte[] pIVect)
        {
            // Same as setupKSA plus a second key round after the vector, so its state differs from
            // setupKSA for the same inputs.
            s = 0;
            initP(P);
            KSARound(key, key.Length);
            KSARound(pIVect, pIVect.Length);
            KSARound(key, key.Length);
        }
        /// <summary>
        /// Metoda szyfrująca/deszyfrująca
        /// </summary>
        /// <param name="input">Wejściowa tablica znaków</param>
        /// <param name="output">Wyjściowa tablica znaków</param>
        /// <param name="len">Długość tablicy do przetworzenia </param>
        public void crypt(byte[] input, ref byte[] output, short len)
        {
            // XOR with a keystream byte, so the same call both encrypts and decrypts when started
            // from the same setup state.
            short i;
            byte temp;
            // pom starts at 0 on every call while P and s carry over, so two peers stay in step
            // only if they make the same sequence of crypt calls with the same lengths after
            // setup.
            byte pom = 0;
            // Processes exactly len bytes; input and output must each hold at least len bytes.
            for (i = 0; i != len; i++)
            {
                s = P[(s + P[pom]) % 256];
                // Keystream byte is P[P[P[s]] + 1] taken mod 256; the state update happens after
                // the byte is produced.
                output[i] = (Byte)(input[i] ^ P[(P[P[s]] + 1) % 256]);
                temp = P[pom];
                P[pom] = P[s];
                P[s] = temp;
                // Swap then advance the index, wrapping from 255 to 0.
                pom = (byte)((pom + 1) % 256);
            }
        }
        #endregion
    }
}
