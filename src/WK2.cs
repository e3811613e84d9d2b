/*
 * Two-component double vector kept as a value type, with componentwise addition, subtraction and
 * negation and scaling by a scalar from either side.
 */
namespace DynamikaMolekularna
{
    /// <summary>
    /// Wektor dwuwymiarowy symulacji: położenie, prędkość lub przyspieszenie kuli.
    /// </summary>
    public struct WK2
    {
        public double x, y;

        public WK2(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static WK2 operator +(WK2 a, WK2 b)
        {
            return new WK2(a.x + b.x, a.y + b.y);
        }

        public static WK2 operator -(WK2 a, WK2 b)
        {
            return new WK2(a.x - b.x, a.y - b.y);
        }

        public static WK2 operator -(WK2 a)
        {
            return new WK2(-a.x, -a.y);
        }

        public static WK2 operator *(double s, WK2 a)
        {
            return new WK2(s * a.x, s * a.y);
        }

        public static WK2 operator *(WK2 a, double s)
        {
            // Delegates to the scalar-first operator, so v * s and s * v give identical results.
            return s * a;
        }
    }
}
