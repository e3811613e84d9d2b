/*
 * Converts between world coordinates and pixels of a picture whose size is asked for through the
 * rozmiar callback on every conversion, so a resized picture needs no notification. The visible
 * world rectangle xmin..xmax by ymin..ymax has its centre on the picture centre. Every drawing
 * call goes through g, which Inicjuj points at the screen or at a trajectory bitmap, and Kopiuj
 * copies that bitmap to the screen and points g back at it. LineTo keeps each ball's last point in
 * ostatnie to draw one segment per call. The mouse helpers grab a ball within promien pixels and
 * drag it, or zoom the view about the pressed point.
 */
namespace DynamikaMolekularna
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Okno rysunku: przelicza współrzędne świata (y w górę) na piksele obrazka, rysuje na ekranie
    /// lub w bitmapie trajektorii i pozwala chwytać kule myszą.
    /// </summary>
    public class TOkno : IDisposable
    {
        public Pen pen = new Pen(Color.Black);
        public int promien;
        public bool klotka;
        private readonly Func<Size> rozmiar;
        private double xmin, xmax, ymin, ymax;
        /// <summary>
        /// Snapshot taken by SkalaMouseDown: the view limits at the press and the world point xm,
        /// ym under the cursor, which SkalaMouse keeps fixed.
        /// </summary>
        private double xmin0, xmax0, ymin0, ymax0, xm, ym;
        private int mysY;
        private Bitmap bmp;
        private Graphics gBmp, ekran, g;
        /// <summary>
        /// Last recorded position of each ball; null means no previous point, so the next LineTo
        /// only records positions.
        /// </summary>
        private WK2[] ostatnie;
        /// <summary>
        /// Index of the grabbed ball, or -1 when no ball is held.
        /// </summary>
        private int nrPunktu = -1;

        // rozmiar podaje aktualny rozmiar obrazka, na którym okno rysuje.
        public TOkno(Func<Size> rozmiar)
        {
            this.rozmiar = rozmiar;
        }

        public void Skala(double xmin, double xmax, double ymin, double ymax)
        {
            this.xmin = xmin;
            this.xmax = xmax;
            this.ymin = ymin;
            this.ymax = ymax;
        }

        // Piksele na jednostkę w x i w y; przy klotka obie osie mają jedną skalę.
        private double kx()
        {
            // Example: width 400 and x from -10 to 10 give 20 px per unit; with klotka, height 200
            // and y from -10 to 10, the smaller value of 10 serves both axes.
            double k = rozmiar().Width / (xmax - xmin);
            return klotka ? Math.Min(k, rozmiar().Height / (ymax - ymin)) : k;
        }

        private double ky()
        {
            double k = rozmiar().Height / (ymax - ymin);
            return klotka ? Math.Min(k, rozmiar().Width / (xmax - xmin)) : k;
        }

        public int ex(double x)
        {
            // The middle of the x range lands on the middle of the picture; with 20 px per unit
            // and width 400, x = 10 maps to 200 + 10 * 20 = 400.
            return (int)Math.Round(0.5 * rozmiar().Width + (x - 0.5 * (xmin + xmax)) * kx());
        }

        private int ey(double y)
        {
            // The minus flips the axis because pixel rows grow downward while world y grows
            // upward.
            return (int)Math.Round(0.5 * rozmiar().Height - (y - 0.5 * (ymin + ymax)) * ky());
        }

        private WK2 Swiat(int px, int py)
        {
            // Inverse of ex and ey without rounding, so a pixel maps back to the world point at
            // its exact position.
            return new WK2(0.5 * (xmin + xmax) + (px - 0.5 * rozmiar().Width) / kx(),
                0.5 * (ymin + ymax) - (py - 0.5 * rozmiar().Height) / ky());
        }

        public void SkalaMouseDown(MouseEventArgs e)
        {
            mysY = e.Y;
            WK2 p = Swiat(e.X, e.Y);
            xm = p.x;
            ym = p.y;
            xmin0 = xmin; xmax0 = xmax; ymin0 = ymin; ymax0 = ymax;
        }

        // Skaluje widok wokół punktu wciśnięcia: przeciągnięcie o całą wysokość obrazka w górę
        // powiększa czynnik razy, w dół tyle samo pomniejsza.
        public void SkalaMouse(int x, int y, double czynnik)
        {
            // Example with czynnik 2: a drag of the full height upward gives f = 2^-1 = 0.5 and
            // halves every range, and the same drag downward gives f = 2. The result is always
            // measured from the limits saved at the press, not accumulated between moves.
            double f = Math.Pow(czynnik, (double)(y - mysY) / rozmiar().Height);
            Skala(xm + (xmin0 - xm) * f, xm + (xmax0 - xm) * f, ym + (ymin0 - ym) * f, ym + (ymax0 - ym) * f);
        }

        // Bez drugiego argumentu rysuje na ekranie; z false linie trajektorii idą do bitmapy.
        public void Inicjuj(PaintEventArgs e, bool naEkran = true)
        {
            ekran = e.Graphics;
            g = naEkran ? ekran : GraphicsBMP();
            // A screen frame forgets the previous points, so trajectory segments are only kept
            // while drawing into the bitmap.
            if(naEkran) ostatnie = null;
        }

        public void Kopiuj()
        {
            // Requires a bitmap already made by GraphicsBMP; after the copy, later drawing goes on
            // top of it on screen.
            ekran.DrawImage(bmp, 0, 0);
            g = ekran;
        }

        public void Czysc()
        {
            g.Clear(Color.White);
        }

        public void LiniePK(WK2[] P, WK2[] K)
        {
            for(int i = 0; i < P.Length; ++i) g.DrawLine(pen, ex(P[i].x), ey(P[i].y), ex(K[i].x), ey(K[i].y));
        }

        public void Poziom(double y)
        {
            g.DrawLine(pen, 0, ey(y), rozmiar().Width, ey(y));
        }

        public void DrawPunkty(WK2[] punkty)
        {
            foreach(WK2 p in punkty) g.DrawEllipse(pen, ex(p.x) - promien, ey(p.y) - promien, 2 * promien, 2 * promien);
        }

        // Bitmapa trajektorii, zawsze w rozmiarze obrazka.
        public Graphics GraphicsBMP()
        {
            Size s = rozmiar();
            // A new bitmap starts cleared to white, so a size change also wipes the trajectory
            // drawn so far.
            if(bmp == null || bmp.Size != s)
            {
                if(gBmp != null) gBmp.Dispose();
                if(bmp != null) bmp.Dispose();
                // Bitmap rejects a zero width or height, so a collapsed picture still gets a 1 by
                // 1 bitmap.
                bmp = new Bitmap(Math.Max(s.Width, 1), Math.Max(s.Height, 1));
                gBmp = Graphics.FromImage(bmp);
                gBmp.Clear(Color.White);
            }
            return gBmp;
        }

        public void MoveToWyb(WK2[] R, bool[] Bmove)
        {
            if(ostatnie == null) return;
            for(int i = 0; i < Math.Min(ostatnie.Length, R.Length); ++i)
            {
                // Overwriting the stored point of a flagged ball makes the next LineTo start from
                // its new position instead of drawing a segment from the old one.
                if(Bmove[i]) ostatnie[i] = R[i];
            }
        }

        public void LineTo(WK2[] R)
        {
            // Example: with 4 stored points and 6 balls, balls 0 to 3 get segments and balls 4 and
            // 5 are only recorded.
            int od = (ostatnie == null) ? 0 : ostatnie.Length;
            Module1.ZmienRozmiar(ref ostatnie, R.Length);
            for(int i = 0; i < R.Length; ++i)
            {
                if(i < od) g.DrawLine(pen, ex(ostatnie[i].x), ey(ostatnie[i].y), ex(R[i].x), ey(R[i].y));
                ostatnie[i] = R[i];
            }
        }

        public void UchwycPunkt(MouseEventArgs e, WK2[] R)
        {
            nrPunktu = -1;
            for(int i = 0; i < R.Length; ++i)
            {
                int dx = e.X - ex(R[i].x), dy = e.Y - ey(R[i].y);
                // The test is in pixels against promien squared; when circles overlap, the last
                // matching ball wins.
                if(dx * dx + dy * dy <= promien * promien) nrPunktu = i;
            }
        }

        public bool ZmienPunkt(MouseEventArgs e, WK2[] R)
        {
            // The index is checked again because the ball array may have shrunk since the ball was
            // grabbed.
            if(e.Button != MouseButtons.Left || nrPunktu < 0 || nrPunktu >= R.Length) return false;
            R[nrPunktu] = Swiat(e.X, e.Y);
            return true;
        }

        public void Dispose()
        {
            if(gBmp != null) gBmp.Dispose();
            if(bmp != null) bmp.Dispose();
            pen.Dispose();
        }
    }
}
