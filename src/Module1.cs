namespace DynamikaMolekularna
{
    using System;

    /// <summary>
    /// Funkcje pomocnicze w stylu C: matematyka, generator liczb losowych i zmiana rozmiaru tablic.
    /// </summary>
    public static class Module1
    {
        private static uint ziarno = 1;

        public static double pow(double x, double y)
        {
            return Math.Pow(x, y);
        }

        public static double sqrt(double x)
        {
            return Math.Sqrt(x);
        }

        // Kwadrat długości wektora.
        public static double sumakw(ref WK2 a)
        {
            return a.x * a.x + a.y * a.y;
        }

        // Długość wektora.
        public static double modul(ref WK2 a)
        {
            return Math.Sqrt(sumakw(ref a));
        }

        // Iloczyn skalarny.
        public static double MSk(ref WK2 a, ref WK2 b)
        {
            return a.x * b.x + a.y * b.y;
        }

        public static void srand(uint seed)
        {
            ziarno = seed;
        }

        // Generator liniowy kongruencyjny jak w C: wynik od 0 do RAND_MAX = 32767.
        public static int rand()
        {
            ziarno = ziarno * 1103515245 + 12345;
            return (int)((ziarno / 65536) % 32768);
        }

        // Sekundy od 1 stycznia 1970 (UTC).
        public static long time(int t)
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        // Zmienia długość tablicy na n, zachowując jej początkowe elementy.
        public static void ZmienRozmiar<T>(ref T[] tablica, int n)
        {
            Array.Resize(ref tablica, n);
        }
    }
}
