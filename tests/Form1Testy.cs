/*
 * xUnit makes a fresh class instance for each test, so the constructor shows a new Form1 and
 * Dispose closes it. The helpers read private fields by name and call private event handlers with
 * the form as sender, so one Krok is one timer tick run synchronously whether or not timer1 is
 * enabled. Obraz renders pictureBox1 to a bitmap, and Piksel maps world points through the form's
 * TOkno so that Kolor can check the colour drawn there. Arrays read through Pole are the form's
 * own, so writing to them changes the simulation state directly.
 */
namespace DynamikaMolekularna.Tests
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    // Each test shows a real Form1 (under Xvfb) and reaches its private members by reflection.
    public class Form1Testy : IDisposable
    {
        /// <summary>
        /// A misspelt name makes GetField or GetMethod return null, and the test then fails with a
        /// NullReferenceException.
        /// </summary>
        const BindingFlags Prywatne = BindingFlags.NonPublic | BindingFlags.Instance;
        readonly Form1 okno = new Form1();

        public Form1Testy()
        {
            okno.Show();
            // Handles the pending window messages, such as painting, before a test reads the form.
            Application.DoEvents();
        }

        public void Dispose()
        {
            okno.Close();
            okno.Dispose();
        }

        T Pole<T>(string nazwa)
        {
            // T must be the exact field type, because unboxing a double or bool as another type
            // throws.
            return (T)typeof(Form1).GetField(nazwa, Prywatne).GetValue(okno);
        }

        object Wywolaj(string nazwa, params object[] argumenty)
        {
            return typeof(Form1).GetMethod(nazwa, Prywatne).Invoke(okno, argumenty);
        }

        void Krok()
        {
            Wywolaj("timer1_Tick", okno, EventArgs.Empty);
        }

        void Przesun(string suwak, int wartosc)
        {
            HScrollBar s = Pole<HScrollBar>(suwak);
            // Setting Value does not raise the Scroll event, so the handler is called by hand with
            // a ThumbPosition event.
            s.Value = wartosc;
            Wywolaj("SBarAll_Scroll", s, new ScrollEventArgs(ScrollEventType.ThumbPosition, wartosc));
        }

        double Energia()
        {
            return (double)Wywolaj("EnergiaKinetyczna");
        }

        // Pixel of world point p in pictureBox1.
        Point Piksel(WK2 p)
        {
            TOkno o = Pole<TOkno>("Okno");
            // ey is private, so it is called by reflection with y boxed in the argument array.
            return new Point(o.ex(p.x), (int)typeof(TOkno).GetMethod("ey", Prywatne).Invoke(o, new object[] { p.y }));
        }

        Bitmap Obraz()
        {
            PictureBox pb = Pole<PictureBox>("pictureBox1");
            Bitmap b = new Bitmap(pb.Width, pb.Height);
            // The bitmap shows the control as it paints at this moment, so each call reflects the
            // latest state.
            pb.DrawToBitmap(b, new Rectangle(0, 0, pb.Width, pb.Height));
            return b;
        }

        // Whether a pixel within one of (x, y) has the colour c.
        static bool Kolor(Bitmap b, int x, int y, Color c)
        {
            // The 3 by 3 neighbourhood absorbs one-pixel rounding differences; the point must stay
            // at least one pixel inside the bitmap, or GetPixel throws.
            for(int i = -1; i <= 1; ++i)
                for(int j = -1; j <= 1; ++j)
                    if(b.GetPixel(x + i, y + j).ToArgb() == c.ToArgb()) return true;
            return false;
        }

        // One ball at the centre with velocity v, and the others out of its way.
        WK2[] JednaKula(WK2 v)
        {
            // A single ball has no partner to collide with.
            Przesun("SBarN", 1);
            WK2[] R = Pole<WK2[]>("R");
            R[0] = new WK2(0, 0);
            Pole<WK2[]>("V")[0] = v;
            return R;
        }

        [Fact]
        public void Start_DziesiecKulWPudle()
        {
            WK2[] R = Pole<WK2[]>("R"), V = Pole<WK2[]>("V");
            double L = Pole<double>("Lpol"), H = Pole<double>("Hpol");
            Assert.Equal(10, R.Length);
            Assert.All(R, r => Assert.True(Math.Abs(r.x) <= L && Math.Abs(r.y) <= H));
            // Hard spheres from the start: no Lennard-Jones acceleration is left for the first step.
            Assert.True(Pole<bool>("twardeKule"));
            // No Lennard-Jones acceleration is left for the first step.
            Assert.All(Pole<WK2[]>("Ak"), a => Assert.Equal(0.0, Module1.sumakw(ref a)));
            // Velocities are random in sign, not all about (-1, -1).
            Assert.Contains(V, v => v.x > 0 || v.y > 0);
        }

        [Fact]
        public void OProgramie_OtwieraIZamyka()
        {
            string tytul = null;
            // Started before the click because button1_Click is expected to return only after the
            // dialog closes; the timer runs on the UI message loop, so it still fires while the
            // dialog is open, stops itself and presses the dialog's only button.
            Timer zegar = new Timer { Interval = 200 };
            zegar.Tick += (s, e) =>
            {
                Form2 o = Application.OpenForms.OfType<Form2>().FirstOrDefault();
                if(o == null) return;
                zegar.Stop();
                tytul = o.Text;
                o.Controls.OfType<Button>().Single().PerformClick();
            };
            zegar.Start();
            Wywolaj("button1_Click", okno, EventArgs.Empty);
            Assert.Equal("O programie", tytul);
            Assert.Empty(Application.OpenForms.OfType<Form2>());
        }

        [Fact]
        public void Rysunek_PudloINiebieskieKrawedzieICzarneKule()
        {
            Bitmap b = Obraz();
            WK2[] R = Pole<WK2[]>("R");
            double L = Pole<double>("Lpol");
            // The side walls at x = -L and x = L, on the line y = 0, are expected to be drawn in
            // blue.
            Point lewa = Piksel(new WK2(-L, 0)), prawa = Piksel(new WK2(L, 0));
            Assert.True(Kolor(b, lewa.X, lewa.Y, Color.Blue));
            Assert.True(Kolor(b, prawa.X, prawa.Y, Color.Blue));
            int r = Pole<TOkno>("Okno").promien;
            Assert.True(r > 3);
            foreach(WK2 k in R)
            {
                Point p = Piksel(k);
                // Checks the right and top points of each outline, r pixels from the centre; r > 3
                // keeps those points clear of the centre.
                Assert.True(Kolor(b, p.X + r, p.Y, Color.Black));
                Assert.True(Kolor(b, p.X, p.Y - r, Color.Black));
            }
        }

        [Fact]
        public void Mysz_PrzeciagaKuleICtrlSkaluje()
        {
            WK2[] R = JednaKula(new WK2(0, 0));
            Obraz();
            Point p = Piksel(R[0]);
            // The press lands 2 px right of and 2 px above the centre, inside the radius, so ball
            // 0 is grabbed.
            Wywolaj("pictureBox1_MouseDown", okno, new MouseEventArgs(MouseButtons.Left, 1, p.X + 2, p.Y - 2, 0));
            Wywolaj("pictureBox1_MouseMove", okno, new MouseEventArgs(MouseButtons.Left, 0, p.X + 40, p.Y - 30, 0));
            // The ball moves to the world point under the cursor, not offset by the grab point, so
            // it ends up about 40 px right of and 30 px above its old pixel.
            Point q = Piksel(R[0]);
            Assert.InRange(q.X, p.X + 39, p.X + 41);
            Assert.InRange(q.Y, p.Y - 31, p.Y - 29);
            // Without the button held the ball stays.
            Wywolaj("pictureBox1_MouseMove", okno, new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0));
            Assert.Equal(q, Piksel(R[0]));

            // What pictureBox1_MouseMove calls under Ctrl: a drag up zooms in about the point pressed.
            TOkno o = Pole<TOkno>("Okno");
            double rf = Pole<double>("rf");
            // The radius measured in pixels serves as the gauge of the zoom.
            int przed = o.ex(rf) - o.ex(0);
            int wys = Pole<PictureBox>("pictureBox1").Height;
            o.SkalaMouseDown(new MouseEventArgs(MouseButtons.Left, 1, q.X, q.Y, 0));
            // A drag of the full height upward with factor 2 gives f = 0.5, so the radius in
            // pixels doubles while the pressed point stays put. A full-height drag downward,
            // measured from the same press, gives f = 2 and halves the original radius.
            o.SkalaMouse(q.X, q.Y - wys, 2);
            Assert.InRange(o.ex(rf) - o.ex(0), 2 * przed - 1, 2 * przed + 1);
            Assert.Equal(q, Piksel(R[0]));
            o.SkalaMouse(q.X, q.Y + wys, 2);
            Assert.InRange(o.ex(rf) - o.ex(0), przed / 2 - 1, przed / 2 + 1);
        }

        [Fact]
        public void Trajektoria_KrokZostawiaLinieACzyscJaUsuwa()
        {
            WK2[] R = JednaKula(new WK2(100, 0));
            // Trajectory mode and a first paint before the step record the start point, so the
            // step draws a segment from x = 0 to the new x, whose midpoint is then checked.
            Pole<CheckBox>("checkBoxTraj").Checked = true;
            Obraz();
            Krok();
            Assert.True(R[0].x > 4);
            Point srodek = Piksel(new WK2(0.5 * R[0].x, 0));
            Assert.True(Kolor(Obraz(), srodek.X, srodek.Y, Color.Black));
            Wywolaj("button3_Click", okno, EventArgs.Empty);
            Assert.False(Kolor(Obraz(), srodek.X, srodek.Y, Color.Black));
        }

        [Fact]
        public void Rozmiar_PaskiStanuIOkragleKule()
        {
            okno.Size = new Size(900, 420);
            Application.DoEvents();
            // Expects this exact text after the resize message is handled.
            Assert.Equal("rozmiar = ( 900; 420)", Pole<ToolStripStatusLabel>("toolStripStatusLabel1").Text);
            WK2[] R = JednaKula(new WK2(0, 0));
            Bitmap b = Obraz();
            Assert.Equal(Pole<PictureBox>("pictureBox1").Size, b.Size);
            int r = Pole<TOkno>("Okno").promien;
            Point p = Piksel(R[0]);
            Assert.True(Kolor(b, p.X + r, p.Y, Color.Black));
            Assert.True(Kolor(b, p.X, p.Y + r, Color.Black));
            // Kolor looks one pixel either way, so this checks that pixels 2 to 4 px beyond the
            // bottom of the outline are clear, meaning the circle is not stretched vertically.
            Assert.False(Kolor(b, p.X, p.Y + r + 3, Color.Black));
        }

        [Fact]
        public void Symuluj_TimerKrokiKulePozostajaWPudle()
        {
            CheckBox symuluj = Pole<CheckBox>("checkBox1");
            symuluj.Checked = true;
            Assert.True(Pole<Timer>("timer1").Enabled);
            // Unchecked again, so only the manual ticks advance the state.
            symuluj.Checked = false;
            double E = Energia();
            for(int i = 0; i < 20; ++i)
            {
                double t = Pole<double>("t"), dt = Pole<double>("dt");
                Krok();
                // t advances by dt once per Verlet step.
                Assert.Equal(t + 100 * dt, Pole<double>("t"), 9);
            }
            double L = Pole<double>("Lpol"), H = Pole<double>("Hpol");
            Assert.All(Pole<WK2[]>("R"), r => Assert.True(Math.Abs(r.x) <= L && Math.Abs(r.y) <= H));
            // Hard spheres with elastic walls keep the kinetic energy.
            Assert.Equal(E, Energia(), 6);
        }

        [Fact]
        public void Potencjal_LennardJonesPrzyciagaDo2i5R()
        {
            // Two balls 2.2 rf apart at rest: hard spheres exert no force at that distance,
            // Lennard-Jones exerts none at 2.6 rf, and at 2.2 rf it pulls them together with equal
            // and opposite velocities.
            Przesun("SBarN", 2);
            WK2[] R = Pole<WK2[]>("R"), V = Pole<WK2[]>("V");
            double rf = Pole<double>("rf");
            R[0] = new WK2(-1.1 * rf, 0);
            R[1] = new WK2(1.1 * rf, 0);
            V[0] = V[1] = new WK2(0, 0);
            Krok();
            Assert.Equal(0.0, V[0].x);
            Pole<RadioButton>("radioButton2").Checked = true;
            Assert.False(Pole<bool>("twardeKule"));
            // Beyond 2.5 R there is no force.
            R[0] = new WK2(-1.3 * rf, 0);
            R[1] = new WK2(1.3 * rf, 0);
            Krok();
            Assert.Equal(0.0, V[0].x);
            R[0] = new WK2(-1.1 * rf, 0);
            R[1] = new WK2(1.1 * rf, 0);
            Krok();
            Assert.True(V[0].x > 0);
            Assert.Equal(-V[0].x, V[1].x, 12);
            Pole<RadioButton>("radioButton1").Checked = true;
            Assert.True(Pole<bool>("twardeKule"));
        }

        [Fact]
        public void Suwaki_ZmieniajaPromienLiczbeWysokoscISzerokosc()
        {
            Przesun("SBarR", 30);
            // In the labels below, H and L show the full box size, twice the Hpol and Lpol fields.
            Assert.Equal(1.5, Pole<double>("rf"), 12);
            Assert.Equal("R =1.5", Pole<Label>("labR").Text);
            WK2 pierwsza = Pole<WK2[]>("R")[0];
            Przesun("SBarN", 25);
            Assert.Equal("N =25", Pole<Label>("labN").Text);
            Przesun("SBarN", 4);
            foreach(string n in new[] { "R", "V", "Ap", "Ak" }) Assert.Equal(4, Pole<WK2[]>(n).Length);
            Assert.Equal(4, Pole<bool[]>("Bmove").Length);
            // Shrinking from 25 balls to 4 keeps the leading positions.
            Assert.Equal(pierwsza, Pole<WK2[]>("R")[0]);
            Przesun("SBarH", 20);
            Assert.Equal(6.0, Pole<double>("Hpol"), 12);
            Assert.StartsWith("H =12", Pole<Label>("labH").Text);
            Przesun("SBarL", 10);
            Assert.Equal(4.0, Pole<double>("Lpol"), 12);
            Assert.StartsWith("L =8", Pole<Label>("labL").Text);
        }

        [Fact]
        public void GrzanieIChlodzenie_ZmieniajaEnergie()
        {
            double E = Energia();
            Pole<CheckBox>("chBoxGrzanie").Checked = true;
            Krok();
            // Energy rises by 1.05 squared per tick, as if the velocities were scaled by 1.05 once
            // per tick; cooling works the same way with 0.95.
            Assert.Equal(1.05 * 1.05 * E, Energia(), 6);
            Pole<CheckBox>("chBoxGrzanie").Checked = false;
            Pole<CheckBox>("chBoxChlodz").Checked = true;
            E = Energia();
            Krok();
            Assert.Equal(0.95 * 0.95 * E, Energia(), 6);
        }

        [Fact]
        public void Periodyczne_KulaWracaZDrugiejStronyIPedXZnika()
        {
            CheckBox okres = Pole<CheckBox>("checkBox2"), ped = Pole<CheckBox>("checkBox3");
            okres.Checked = true;
            // Turning periodic mode off disables the momentum box, and turning it on enables it
            // again.
            okres.Checked = false;
            Assert.False(ped.Enabled);
            okres.Checked = true;
            Assert.True(Pole<bool>("ukladPeriod") && ped.Enabled);
            Przesun("SBarN", 2);
            WK2[] R = Pole<WK2[]>("R"), V = Pole<WK2[]>("V");
            double L = Pole<double>("Lpol");
            // Ball 0 starts 0.1 inside the right wall moving right and reappears on the left with
            // its velocity unchanged, with Bmove flagging the jump; the y values of 5 and -5 keep
            // the balls apart.
            R[0] = new WK2(L - 0.1, 5);
            R[1] = new WK2(0, -5);
            V[0] = new WK2(3, 0);
            V[1] = new WK2(1, 0);
            Krok();
            Assert.True(R[0].x < 0 && R[0].x > -L);
            Assert.True(Pole<bool[]>("Bmove")[0]);
            Assert.Equal(3.0, V[0].x);
            // Removing the total x momentum subtracts the mean (3 + 1) / 2 = 2, which leaves 1 and
            // -1.
            ped.Checked = true;
            Krok();
            Assert.Equal(0.0, V[0].x + V[1].x, 12);
            Assert.Equal(1.0, V[0].x, 12);
        }

        [Fact]
        public void Strzal_Kula0WPudleZPredkoscia()
        {
            Wywolaj("button2_Click", okno, EventArgs.Empty);
            double L = Pole<double>("Lpol"), H = Pole<double>("Hpol");
            Assert.Equal(new WK2(0.8 * L, 0.8 * H), Pole<WK2[]>("R")[0]);
            Assert.Equal(new WK2(-2.0, 2.5), Pole<WK2[]>("V")[0]);
            Assert.Equal(5.0e-5, Pole<double>("dt"));
        }

        [Fact]
        public void Zasady_Sciana_ObracaTylkoPredkoscNaZewnatrz_ZderzenieZachowujePedIEnergie()
        {
            Przesun("SBarN", 2);
            WK2[] R = Pole<WK2[]>("R"), V = Pole<WK2[]>("V");
            double H = Pole<double>("Hpol"), rf = Pole<double>("rf");
            // Both balls overlap a wall, but only ball 0 is moving outward, so only its vy flips.
            R[0] = new WK2(-10, H - 0.5 * rf);
            R[1] = new WK2(10, -H + 0.5 * rf);
            V[0] = new WK2(1, 2);
            V[1] = new WK2(1, 2);
            Wywolaj("OdbijajOdScian");
            Assert.Equal(new WK2(1, -2), V[0]);
            Assert.Equal(new WK2(1, 2), V[1]);

            R[0] = new WK2(0, 0);
            // The centres are about 1.8 rf apart, and the separation dotted with the relative
            // velocity of ball 1 gives 1.5 * -3 + 1 * -0.5 = -5 (in units of rf), so the balls
            // approach each other.
            R[1] = new WK2(1.5 * rf, 1.0 * rf);
            V[0] = new WK2(2, 1);
            V[1] = new WK2(-1, 0.5);
            WK2 P = V[0] + V[1];
            double E = Energia();
            Wywolaj("OdbijajMiedzySoba");
            Assert.NotEqual(new WK2(2, 1), V[0]);
            Assert.Equal(P.x, (V[0] + V[1]).x, 12);
            Assert.Equal(P.y, (V[0] + V[1]).y, 12);
            Assert.Equal(E, Energia(), 12);
            // Balls that already move apart are left alone.
            WK2 v0 = V[0];
            Wywolaj("OdbijajMiedzySoba");
            Assert.Equal(v0, V[0]);

            // In the closed box, balls at opposite side walls do not meet across them.
            double L = Pole<double>("Lpol");
            // The balls are only close if measured across the walls; with periodic mode off, one
            // tick leaves their velocities untouched.
            R[0] = new WK2(L - 0.6 * rf, 0);
            R[1] = new WK2(-L + 0.6 * rf, 0.5 * rf);
            V[0] = new WK2(0, 1);
            V[1] = new WK2(0, -1);
            Krok();
            Assert.Equal(new WK2(0, 1), V[0]);
            Assert.Equal(new WK2(0, -1), V[1]);
        }
    }
}
