/*
 * A WinForms simulation of balls moving in a box that spans -Lpol..Lpol in x and -Hpol..Hpol in y.
 * Each timer tick runs LiczbaPowtorzen steps: velocity Verlet integration, then wall handling,
 * then a rebuild of the near-edge index lists, then pairwise elastic collisions. After the steps,
 * the tick adapts dt to the kinetic energy and applies the cooling, heating and x-momentum
 * options. Forces come from either the constant Fg or a cut-off Lennard-Jones sum. When x is
 * periodic, balls near one edge also act as ghost copies at the other edge, both for collisions
 * and for drawing through TOkno.
 */
namespace DynamikaMolekularna
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class Form1 : System.Windows.Forms.Form
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.HScrollBar SBarH;
        private System.Windows.Forms.Label labH;
        private System.Windows.Forms.HScrollBar SBarN;
        private System.Windows.Forms.Label labN;
        private System.Windows.Forms.HScrollBar SBarR;
        private System.Windows.Forms.Label labR;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox chBoxChlodz;
        private System.Windows.Forms.CheckBox chBoxGrzanie;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox checkBoxTraj;
        private System.Windows.Forms.HScrollBar SBarL;
        private System.Windows.Forms.Label labL;
        private System.Windows.Forms.CheckBox checkBox3;

        /// <summary>
        /// Okno is created in the constructor, before Form1_Load and Dispose, both of which
        /// dereference it.
        /// </summary>
        private readonly TOkno Okno;
        private WK2 Fg;
        /// <summary>
        /// R, V, Ap, Ak and Bmove are parallel per-ball arrays and must keep one length;
        /// ZmienRozmiarTablic resizes them together. Ak holds the current acceleration and Ap the
        /// previous one for the Verlet update. PudloP and PudloK are the start and end points of
        /// the box lines handed to LiniePK.
        /// </summary>
        private WK2[] R, V, Ap, Ak, PudloP, PudloK;
        private bool[] Bmove;
        /// <summary>
        /// rf is the ball radius, so two balls touch at a centre distance of 2 rf. Hpol and Lpol
        /// are half the box height and half its width, since walls sit at ±Hpol and ±Lpol.
        /// </summary>
        private double rf, t, dt, Hpol, Lpol;
        /// <summary>
        /// Number of integration steps run per timer tick. It is set to 100 in Form1_Load.
        /// </summary>
        private int LiczbaPowtorzen;
        private bool twardeKule;
        private bool ukladPeriod;
        private int DodZLew, DodZPraw;
        /// <summary>
        /// NrZLewej and NrZPrawej hold indices of balls near the left and right edge, and DodZLew
        /// and DodZPraw are their counts. They are rebuilt by IndeksyPeriodycznych and are only
        /// meaningful while R keeps the same length.
        /// </summary>
        private int[] NrZLewej, NrZPrawej;

        public Form1()
        {
            // Okno must exist before InitializeComponent, whose layout already fires
            // pictureBox1_Resize; it reads pictureBox1's size only when it draws.
            Okno = new TOkno(() => pictureBox1.ClientSize);
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                try
                {
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        // Okno is disposed in the innermost finally, so it is released even if
                        // disposing components or the base form throws.
                        Okno.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SBarL = new System.Windows.Forms.HScrollBar();
            this.labL = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.checkBoxTraj = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.chBoxChlodz = new System.Windows.Forms.CheckBox();
            this.chBoxGrzanie = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SBarH = new System.Windows.Forms.HScrollBar();
            this.labH = new System.Windows.Forms.Label();
            this.SBarN = new System.Windows.Forms.HScrollBar();
            this.labN = new System.Windows.Forms.Label();
            this.SBarR = new System.Windows.Forms.HScrollBar();
            this.labR = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(202, 404);
            this.panel1.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButton2);
            this.groupBox2.Controls.Add(this.radioButton1);
            this.groupBox2.Location = new System.Drawing.Point(15, 40);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(181, 54);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Potencjał";
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(28, 32);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(107, 17);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "Lennarda-Jonesa";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(28, 15);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(85, 17);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "twardych kul";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.SBarL);
            this.groupBox1.Controls.Add(this.labL);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.checkBoxTraj);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Controls.Add(this.chBoxChlodz);
            this.groupBox1.Controls.Add(this.chBoxGrzanie);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.SBarH);
            this.groupBox1.Controls.Add(this.labH);
            this.groupBox1.Controls.Add(this.SBarN);
            this.groupBox1.Controls.Add(this.labN);
            this.groupBox1.Controls.Add(this.SBarR);
            this.groupBox1.Controls.Add(this.labR);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Location = new System.Drawing.Point(12, 94);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(185, 297);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parametry";
            // 
            // SBarL
            // 
            this.SBarL.Location = new System.Drawing.Point(68, 109);
            this.SBarL.Minimum = 1;
            this.SBarL.Name = "SBarL";
            this.SBarL.Size = new System.Drawing.Size(111, 16);
            this.SBarL.TabIndex = 18;
            this.SBarL.Value = 50;
            this.SBarL.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SBarAll_Scroll);
            // 
            // labL
            // 
            this.labL.AutoSize = true;
            this.labL.Location = new System.Drawing.Point(10, 111);
            this.labL.Name = "labL";
            this.labL.Size = new System.Drawing.Size(46, 13);
            this.labL.TabIndex = 17;
            this.labL.Text = "L = 1.00";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(117, 216);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(54, 23);
            this.button3.TabIndex = 16;
            this.button3.Text = "Czyść";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // checkBoxTraj
            // 
            this.checkBoxTraj.AutoSize = true;
            this.checkBoxTraj.Location = new System.Drawing.Point(11, 216);
            this.checkBoxTraj.Name = "checkBoxTraj";
            this.checkBoxTraj.Size = new System.Drawing.Size(101, 17);
            this.checkBoxTraj.TabIndex = 15;
            this.checkBoxTraj.Text = "Rysuj trajektorię";
            this.checkBoxTraj.UseVisualStyleBackColor = true;
            this.checkBoxTraj.CheckedChanged += new System.EventHandler(this.pictureBox1_Resize);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(86, 271);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(93, 20);
            this.button2.TabIndex = 12;
            this.button2.Text = "wykonaj strzał";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(11, 176);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(166, 17);
            this.checkBox2.TabIndex = 11;
            this.checkBox2.Text = "Na osi X warunki periodyczne";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // chBoxChlodz
            // 
            this.chBoxChlodz.AutoSize = true;
            this.chBoxChlodz.Location = new System.Drawing.Point(11, 156);
            this.chBoxChlodz.Name = "chBoxChlodz";
            this.chBoxChlodz.Size = new System.Drawing.Size(86, 17);
            this.chBoxChlodz.TabIndex = 10;
            this.chBoxChlodz.Text = "Schładzanie";
            this.chBoxChlodz.UseVisualStyleBackColor = true;
            // 
            // chBoxGrzanie
            // 
            this.chBoxGrzanie.AutoSize = true;
            this.chBoxGrzanie.Location = new System.Drawing.Point(11, 135);
            this.chBoxGrzanie.Name = "chBoxGrzanie";
            this.chBoxGrzanie.Size = new System.Drawing.Size(93, 17);
            this.chBoxGrzanie.TabIndex = 9;
            this.chBoxGrzanie.Text = "Podgrzewanie";
            this.chBoxGrzanie.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.checkBox1.Location = new System.Drawing.Point(101, 19);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(81, 20);
            this.checkBox1.TabIndex = 8;
            this.checkBox1.Text = "Symuluj";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // SBarH
            // 
            this.SBarH.Location = new System.Drawing.Point(67, 90);
            this.SBarH.Minimum = 1;
            this.SBarH.Name = "SBarH";
            this.SBarH.Size = new System.Drawing.Size(111, 16);
            this.SBarH.TabIndex = 7;
            this.SBarH.Value = 50;
            this.SBarH.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SBarAll_Scroll);
            // 
            // labH
            // 
            this.labH.AutoSize = true;
            this.labH.Location = new System.Drawing.Point(9, 92);
            this.labH.Name = "labH";
            this.labH.Size = new System.Drawing.Size(48, 13);
            this.labH.TabIndex = 6;
            this.labH.Text = "H = 1.00";
            // 
            // SBarN
            // 
            this.SBarN.Location = new System.Drawing.Point(67, 70);
            this.SBarN.Minimum = 1;
            this.SBarN.Name = "SBarN";
            this.SBarN.Size = new System.Drawing.Size(111, 16);
            this.SBarN.TabIndex = 5;
            this.SBarN.Value = 10;
            this.SBarN.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SBarAll_Scroll);
            // 
            // labN
            // 
            this.labN.AutoSize = true;
            this.labN.Location = new System.Drawing.Point(9, 72);
            this.labN.Name = "labN";
            this.labN.Size = new System.Drawing.Size(39, 13);
            this.labN.TabIndex = 4;
            this.labN.Text = "N = 10";
            // 
            // SBarR
            // 
            this.SBarR.Location = new System.Drawing.Point(67, 49);
            this.SBarR.Minimum = 1;
            this.SBarR.Name = "SBarR";
            this.SBarR.Size = new System.Drawing.Size(111, 16);
            this.SBarR.TabIndex = 3;
            this.SBarR.Value = 40;
            this.SBarR.Scroll += new System.Windows.Forms.ScrollEventHandler(this.SBarAll_Scroll);
            // 
            // labR
            // 
            this.labR.AutoSize = true;
            this.labR.Location = new System.Drawing.Point(9, 51);
            this.labR.Name = "labR";
            this.labR.Size = new System.Drawing.Size(48, 13);
            this.labR.TabIndex = 2;
            this.labR.Text = "R = 2.00";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(25, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "dt =";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(38, 19);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(49, 20);
            this.textBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(12, 12);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(183, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "O programie";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(202, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(250, 404);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.Resize += new System.EventHandler(this.pictureBox1_Resize);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 404);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(452, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(109, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // timer1
            // 
            this.timer1.Interval = 5;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(11, 193);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(141, 17);
            this.checkBox3.TabIndex = 19;
            this.checkBox3.Text = "Usun wyp. pęd w kier. X";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(452, 426);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "Form1";
            this.Text = "Dynamika molekularna";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // Seeds Module1.rand, which ZmienRozmiarTablic uses to place new balls.
            Module1.srand((uint)Module1.time(0));
            double temp;
            Fg = new WK2(0, 0);
            rf = 2.0;
            t = 0.0;
            dt = 0.0005;
            LiczbaPowtorzen = 100;
            Hpol = 15.0;
            Lpol = 20.0;
            DodZLew = 0;
            DodZPraw = 0;
            // Each array starts at length 1, so ZmienRozmiarTablic(10) sees an old length of 1 and
            // fills only indices 1 to 9.
            R = new WK2[1];
            Bmove = new bool[1];
            V = new WK2[1];
            Ap = new WK2[1];
            Ak = new WK2[1];
            PudloP = new WK2[2];
            PudloK = new WK2[2];
            NrZLewej = new int[0];
            NrZPrawej = new int[0];
            twardeKule = true;
            ZmienRozmiarTablic(10);
            SBarN.Value = V.Length;
            // Keeps the slider consistent with rf under the inverse of SBarAll_Scroll's mapping:
            // 2.0 / 0.05 gives 40.
            SBarR.Value = (int)(rf / 0.05);
            pictureBox1.Invalidate();
            // temp scales the y range to the picture box's aspect ratio. For example, a 250 by 404
            // box gives 20 * 404 / 250 = 32.32, so the view shows x in ±22 and y in ±35.55.
            temp = Lpol * pictureBox1.Height / pictureBox1.Width;
            Okno.Skala(-1.1 * Lpol, 1.1 * Lpol,
            -1.1 * temp, 1.1 * temp);
            Okno.klotka = true;
        }

        double EnergiaKinetyczna()
        {
            int i;
            double E = 0.0;
            for(i = 0; i < V.Length; ++i) E += 0.5 * Module1.sumakw(ref V[i]);
            return E;
        }

        /// <summary>
        /// Sums the velocities and scales the sum by 1 / count. With no balls it returns zero and
        /// does not divide.
        /// </summary>
        WK2 SredniaPredkosc()
        {
            int i;
            WK2 V_sr = new WK2(0.0, 0.0);
            for(i = 0; i < V.Length; ++i)
            {
                V_sr = (V_sr + V[i]);
            }
            return ((V.Length > 0) ? (1.0 / V.Length) * V_sr : new WK2(0, 0));
        }

        /// <summary>
        /// Shifts every velocity by the same amount, so the mean velocity becomes Vsr while
        /// relative motion stays the same.
        /// </summary>
        void UstawSredniaPredkoscKulki(WK2 Vsr)
        {
            int i;
            WK2 delta_V = Vsr - SredniaPredkosc();
            for(i = 0; i < V.Length; ++i)
            {
                V[i] += delta_V;
            }
        }

        /// <summary>
        /// Rebuilds the lists of balls within 3 rf of the side edges (dx = 20 - 6 = 14 with the
        /// defaults). Both arrays are first sized to R.Length, so the counters cannot overrun, and
        /// are then trimmed to the counts. The loop runs to V.Length, which relies on V and R
        /// having equal length.
        /// </summary>
        void IndeksyPeriodycznych()
        {
            int i;
            double dx = Lpol - 3 * rf;
            DodZLew = 0;
            Module1.ZmienRozmiar(ref NrZLewej, R.Length);
            DodZPraw = 0;
            Module1.ZmienRozmiar(ref NrZPrawej, R.Length);
            for(i = 0; i < V.Length; ++i)
            {
                if(R[i].x <= (-dx))
                {
                    NrZLewej[DodZLew++] = i;
                }
                if(R[i].x >= dx)
                {
                    NrZPrawej[DodZPraw++] = i;
                }
            }
            Module1.ZmienRozmiar(ref NrZLewej, DodZLew);
            Module1.ZmienRozmiar(ref NrZPrawej, DodZPraw);
        }

        /// <summary>
        /// Handles the walls. A y-velocity is reversed only when the ball is past Hpol - rf and
        /// still moving outward, so a ball that stays beyond the wall for several steps is not
        /// flipped back and forth.
        /// </summary>
        void OdbijajOdScian()
        {
            int i;
            double dx = Lpol;
            double dx1 = Lpol - rf;
            double dy = Hpol - rf;
            for(i = 0; i < V.Length; ++i)
            {
                if(R[i].y >= dy && V[i].y > 0.0)
                {
                    V[i].y = -V[i].y;
                }
            }
            for(i = 0; i < V.Length; ++i)
            {
                if(R[i].y <= (-dy) && V[i].y < 0.0)
                {
                    V[i].y = (-V[i].y);
                }
            }
            if(ukladPeriod == true)
            {
                // In periodic mode a ball that passes ±Lpol is moved by 2 Lpol to the other side.
                // Its Bmove flag tells the trajectory drawing not to join the jump with a line.
                for(i = 0; i < V.Length; ++i)
                {
                    if(R[i].x > dx)
                    {
                        R[i].x -= 2.0 * dx;
                        Bmove[i] = true;
                    }
                    if(R[i].x < (-dx))
                    {
                        R[i].x += 2.0 * dx;
                        Bmove[i] = true;
                    }
                }
            }
            else
            {
                for(i = 0; i < V.Length; ++i)
                {
                    if(R[i].x >= dx1 && V[i].x > 0.0)
                    {
                        V[i].x = -V[i].x;
                    }
                    if(R[i].x <= (-dx1) && V[i].x < 0.0)
                    {
                        V[i].x = (-V[i].x);
                    }
                }
            }
        }

        /// <summary>
        /// Treats two equal balls as colliding when their centres are closer than 2 rf. It projects
        /// both velocities onto the unit vector from Ri to Rj and exchanges those components, which
        /// keeps momentum and kinetic energy. For example, Vi = (1,0) and Vj = (-1,0) with Rj to
        /// the right become (-1,0) and (1,0).
        /// </summary>
        void OdbijanieIndywidualne(WK2 Ri, WK2 Rj, ref WK2 Vi, ref WK2 Vj)
        {
            double temp;
            WK2 RijC = Rj - Ri;
            temp = Module1.modul(ref RijC);
            if(temp < 2.0 * rf)
            {
                WK2 L_vers = (1.0 / temp) * RijC;
                WK2 VpL = Module1.MSk(ref Vi, ref L_vers) * L_vers;
                WK2 VpR = Module1.MSk(ref Vj, ref L_vers) * L_vers;
                WK2 dVp = VpL - VpR;
                // A positive value means the balls are approaching along the line of centres.
                // Overlapping balls that are already separating are left unchanged, so they are
                // not swapped back together.
                if(Module1.MSk(ref dVp, ref L_vers) > 0.0)
                {
                    Vi = Vi - VpL + VpR;
                    Vj = Vj - VpR + VpL;
                }
            }
        }

        /// <summary>
        /// Each unordered pair is tested once because j starts at i + 1. Results depend on order,
        /// since each exchange changes V before later pairs are tested.
        /// </summary>
        void OdbijajMiedzySoba()
        {
            int i, j, k;
            int numer, numer1;
            WK2 RiC = new WK2();
            for(i = 0; i < V.Length; ++i)
            {
                for(j = i + 1; j < V.Length; ++j)
                {
                    OdbijanieIndywidualne(R[i], R[j], ref V[i], ref V[j]);
                }
            }
            // dla warunków periodycznych
            if(ukladPeriod == false)
            {
                return;
            }
            for(i = 0; i < V.Length; ++i)
            {
                // Each ball is tested against right-shifted ghost copies of the left-edge balls,
                // so collisions across the periodic seam are found. The closed box has no ghosts.
                for(k = 0; k < DodZLew; ++k)
                {
                    numer = NrZLewej[k];
                    RiC = R[numer] + new WK2(2.0 * Lpol, 0.0);
                    OdbijanieIndywidualne(R[i], RiC, ref V[i], ref V[numer]);
                }
            }
            // This loop mirrors the previous one: right-edge balls are shifted left by 2 Lpol. It
            // uses the lists built by IndeksyPeriodycznych earlier in the same step.
            for(j = 0; j < V.Length; ++j)
            {
                for(k = 0; k < DodZPraw; ++k)
                {
                    numer1 = NrZPrawej[k];
                    RiC = R[numer1] - new WK2(2.0 * Lpol, 0.0);
                    OdbijanieIndywidualne(R[j], RiC, ref V[j], ref V[numer1]);
                }
            }
        }

        /// <summary>
        /// The hard-ball model has no pair forces, so every acceleration is just Fg. Form1_Load
        /// sets Fg to (0, 0).
        /// </summary>
        void ObliczPrzyspKonc_TwardeKule()
        {
            int i;
            for(i = 0; i < Ak.Length; ++i) Ak[i] = Fg;
        }

        void ObliczPrzyspKonc_Lennarda_Jonesa()
        {
            int i, j;
            double temp, wtemp;
            // r6 is rf to the sixth power. Here rf plays the role of the length scale, and the
            // energy scale is 1.
            double r6 = rf * rf * rf * rf * rf * rf;
            double R1;
            double R8;
            WK2 pom = new WK2();
            WK2 Rij = new WK2();
            double rmax = Module1.pow(2.5 * rf, 2.0);

            for(i = 0; i < Ak.Length; ++i) Ak[i] = Fg;
            for(i = 0; i < Ak.Length; ++i)
            {
                for(j = i + 1; j < Ak.Length; ++j)
                {
                    Rij = R[i] - R[j];
                    wtemp = Module1.sumakw(ref Rij);
                    // Pairs whose wtemp is larger than rmax, built from 2.5 rf, are skipped. Only
                    // near neighbours add force.
                    if(wtemp > rmax)
                    {
                        continue;
                    }
                    // With temp = 1 / modul(Rij), R1 is temp squared and R8 is temp to the sixth.
                    // The bracket is therefore 48 rf^12 temp^14 - 24 rf^6 temp^8, and multiplying
                    // it by Rij gives the pair force on i. Adding it to i and subtracting it from
                    // j keeps the pair forces equal and opposite.
                    temp = 1.0 / Module1.modul(ref Rij);
                    R1 = temp * temp;
                    R8 = R1 * R1 * R1;
                    pom = (48.0 * r6 * r6 * R8 * R8 * R1 - 24.0 * (r6 * R8 * R1)) * Rij;
                    Ak[i] += pom;
                    Ak[j] -= pom;

                }
            }
        }

        /// <summary>
        /// Positions advance with the old velocity, then velocities advance with the acceleration
        /// computed before the move.
        /// </summary>
        void AlgorytmEulera()
        {
            if(twardeKule == true)
            {
                ObliczPrzyspKonc_TwardeKule();
            }
            else
            {
                ObliczPrzyspKonc_Lennarda_Jonesa();
            }
            int i;
            for(i = 0; i < R.Length; ++i) R[i] = R[i] + V[i] * dt;
            for(i = 0; i < R.Length; ++i) V[i] = V[i] + Ak[i] * dt;
            t += dt;
        }

        /// <summary>
        /// Needs Ak from the previous call as the old acceleration. ZmienRozmiarTablic computes Ak
        /// on resize, so the first step also has one. After the radio buttons change the model, the
        /// first step still averages the old model's Ak.
        /// </summary>
        void AlgorytmVerletaPredkosciowy()
        {
            int i;
            for(i = 0; i < Ak.Length; ++i) Ap[i] = Ak[i];
            for(i = 0; i < V.Length; ++i) R[i] = R[i] + V[i] * dt + 0.5 * Ap[i] * dt * dt;
            if(twardeKule == true)
            {
                ObliczPrzyspKonc_TwardeKule();
            }
            else
            {
                ObliczPrzyspKonc_Lennarda_Jonesa();
            }
            for(i = 0; i < V.Length; ++i) V[i] = V[i] + 0.5 * dt * (Ap[i] + Ak[i]);
            t += dt;
        }

        /// <summary>
        /// Only indices from the old length up to nowy get new random values. Each coordinate is
        /// 2e-3 * (0..999) - 1, which lies in [-1, 0.998]. Scaling by Lpol - rf and Hpol - rf keeps
        /// centres at least rf inside the walls: x from -18 to 17.964 with the defaults.
        /// </summary>
        void ZmienRozmiarTablic(int nowy)
        {
            int i;
            double x, y;
            int od = R.Length;
            Module1.ZmienRozmiar(ref R, nowy);
            Module1.ZmienRozmiar(ref Bmove, nowy);
            Module1.ZmienRozmiar(ref V, nowy);
            Module1.ZmienRozmiar(ref Ap, nowy);
            Module1.ZmienRozmiar(ref Ak, nowy);
            for(i = od; i < nowy; ++i)
            {
                x = 2.0e-3 * (Module1.rand() % 1000) - 1.0;
                y = 2.0e-3 * (Module1.rand() % 1000) - 1.0;
                R[i] = new WK2((Lpol - rf) * x, (Hpol - rf) * y);
                // Velocity components are uniform in [-1, 0.998] as well.
                x = 2.0e-3 * (Module1.rand() % 1000) - 1.0;
                y = 2.0e-3 * (Module1.rand() % 1000) - 1.0;
                V[i] = new WK2(x, y);
            }
            // Recomputes Ak for the new set of balls, so the next Verlet step has a valid old
            // acceleration for each index.
            if(twardeKule == true)
            {
                ObliczPrzyspKonc_TwardeKule();
            }
            else
            {
                ObliczPrzyspKonc_Lennarda_Jonesa();
            }
        }

        private void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e) // PAINT
        {
            int i;
            WK2[] pom = null;
            WK2[] pom1 = null;
            if(checkBoxTraj.Checked == false)
            {
                Okno.Inicjuj(e);
                Okno.Czysc();
            }
            // In trajectory mode the bitmap is not cleared. Wrapped balls flagged in Bmove are
            // passed to MoveToWyb before LineTo extends every path to R. The flags are then
            // cleared so each jump is skipped only once.
            if(checkBoxTraj.Checked == true)
            {
                Okno.Inicjuj(e, false);
                if(ukladPeriod == true)
                {
                    Okno.MoveToWyb(R, Bmove);
                }
                Okno.LineTo(R);

                for(i = 0; i < Bmove.Length; ++i)
                {
                    Bmove[i] = false;
                }
                Okno.Kopiuj();
            }
            Okno.pen.Color = System.Drawing.Color.Blue;
            PudloP[0] = new WK2(-Lpol, -Hpol);
            PudloK[0] = new WK2(-Lpol, Hpol);
            PudloP[1] = new WK2(Lpol, -Hpol);
            PudloK[1] = new WK2(Lpol, Hpol);
            // Side walls are drawn dash-dot in periodic mode to show they are open. There the top
            // and bottom walls come from Poziom; otherwise PudloP and PudloK are reused for them.
            if(ukladPeriod == true)
            {
                Okno.pen.DashStyle = DashStyle.DashDotDot;
            }
            else
            {
                Okno.pen.DashStyle = DashStyle.Solid;
            }
            Okno.LiniePK(PudloP, PudloK);
            Okno.pen.DashStyle = DashStyle.Solid;
            if(ukladPeriod == true)
            {
                Okno.Poziom(-Hpol);
                Okno.Poziom(Hpol);
            }
            else
            {
                PudloP[0] = new WK2(-Lpol, -Hpol);
                PudloK[0] = new WK2(Lpol, -Hpol);
                PudloP[1] = new WK2(-Lpol, Hpol);
                PudloK[1] = new WK2(Lpol, Hpol);
                Okno.LiniePK(PudloP, PudloK);
            }
            Okno.promien = Okno.ex(rf) - Okno.ex(0);
            Okno.pen.Color = System.Drawing.Color.Black;
            Okno.DrawPunkty(R);
            // DODATKOWE KOPIE KUL
            if(ukladPeriod == true)
            {
                pom = new WK2[NrZLewej.Length];
                for(i = 0; i < NrZLewej.Length; ++i)
                {
                    pom[i] = R[NrZLewej[i]] + new WK2(2.0 * Lpol, 0.0);
                }
                pom1 = new WK2[NrZPrawej.Length];
                for(i = 0; i < NrZPrawej.Length; ++i)
                {
                    pom1[i] = R[NrZPrawej[i]] - new WK2(2.0 * Lpol, 0.0);
                }
                Okno.pen.DashStyle = DashStyle.DashDotDot;
                Okno.DrawPunkty(pom);
                Okno.DrawPunkty(pom1);
            }
        }

        /// <summary>
        /// Also wired to checkBoxTraj.CheckedChanged, so switching trajectory mode clears the
        /// bitmap. The status text shows the form's size, not the picture box's.
        /// </summary>
        private void pictureBox1_Resize(object sender, System.EventArgs e)
        {
            toolStripStatusLabel1.Text = "rozmiar = ( " + this.Width.ToString() + "; " + this.Height.ToString() + ")";
            Okno.GraphicsBMP().Clear(System.Drawing.Color.White);
            pictureBox1.Invalidate();
        }

        private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) // MOUSE DOWN
        {
            Okno.SkalaMouseDown(e);
            Okno.UchwycPunkt(e, R);
            pictureBox1.Invalidate();
        }

        private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) // MOUSE MOVE
        {
            // Ctrl plus left drag rescales the view. Otherwise ZmienPunkt may move a ball held by
            // the mouse. A moved ball can change which balls are near the edges, so the lists are
            // rebuilt. The form repaints only when one of these changes something.
            bool CTRL = (e.Button == MouseButtons.Left)
            && (Keys.Control == ModifierKeys);
            if(CTRL == true)
            {
                Okno.SkalaMouse(e.X, e.Y, 2);
            }
            if(CTRL == false)
            {
                CTRL = Okno.ZmienPunkt(e, R);
                if(CTRL == true)
                {
                    IndeksyPeriodycznych();
                }
            }
            if(CTRL == true)
            {
                pictureBox1.Invalidate();
            }
        }

        private void button1_Click(object sender, System.EventArgs e) //BUTTON1 
        {
            Form2 okno = new Form2();
            okno.ShowDialog();
        }

        /// <summary>
        /// Slider mappings: rf = 0.05 v, Hpol = 0.3 v, Lpol = 0.4 v. For example, SBarL at 50 gives
        /// Lpol 20 and the label L = 40. Only a change of N resizes the arrays and rebuilds the
        /// edge lists; the other sliders leave positions as they are until the next step.
        /// </summary>
        private void SBarAll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e) // HScrollBar Scroll  
        {
            if(sender == SBarN)
            {
                ZmienRozmiarTablic(SBarN.Value);
                labN.Text = "N =" + SBarN.Value.ToString();
                IndeksyPeriodycznych();
            }
            else if(sender == SBarH)
            {
                Hpol = 0.3 * SBarH.Value;
                labH.Text = "H =" + (Hpol * 2.0).ToString();
            }
            else if(sender == SBarL)
            {
                Lpol = 0.4 * SBarL.Value;
                labL.Text = "L =" + (Lpol * 2.0).ToString();
            }
            else if(sender == SBarR)
            {
                rf = 0.05 * SBarR.Value;
                labR.Text = "R =" + rf.ToString();
            }
            pictureBox1.Invalidate();
        }

        private void timer1_Tick(object sender, System.EventArgs e) // TIMER1 _ Tick
        {
            int i;
            for(i = 0; i < LiczbaPowtorzen; ++i)
            {
                AlgorytmVerletaPredkosciowy();
                OdbijajOdScian();
                IndeksyPeriodycznych();
                OdbijajMiedzySoba();
            }
            if(R.Length > 0)
            {
                // The step shrinks as the mean kinetic energy per ball grows. With rf = 2 and a
                // mean of 0.5, dt = 0.01 * sqrt(1/2) ≈ 0.00707. It is computed before cooling or
                // heating, so it reflects the velocities before scaling.
                dt = 0.005 * rf * Module1.sqrt(1.0 / (1.0 + 2.0 * (EnergiaKinetyczna() / R.Length)));
            }
            pictureBox1.Invalidate();
            // Cooling multiplies every speed by 0.95 once per tick, and heating by 1.05. If both
            // boxes are checked the net factor is 0.9975.
            if(chBoxChlodz.Checked == true)
            {
                for(i = 0; i < V.Length; ++i)
                {
                    V[i] = 0.95 * V[i];
                }
            }
            if(chBoxGrzanie.Checked == true)
            {
                for(i = 0; i < V.Length; ++i)
                {
                    V[i] = 1.05 * V[i];
                }
            }
            if(ukladPeriod == true)
            {
                // Subtracts the mean x velocity from every ball, so total x momentum becomes zero;
                // y is left unchanged. With no balls both loops do nothing.
                if(checkBox3.Checked == true)
                {
                    int N = R.Length;
                    double Px = 0.0;
                    for(i = 0; i < N; ++i)
                    {
                        Px = Px + V[i].x;
                    }
                    Px = Px / N;
                    for(i = 0; i < N; ++i)
                    {
                        V[i].x = V[i].x - Px;
                    }
                }
            }
        }

        private void checkBox1_CheckedChanged(object sender, System.EventArgs e) // CHECKBOX1 _ CheckedChanged   
        {
            timer1.Enabled = checkBox1.Checked;
        }

        private void checkBox2_CheckedChanged(object sender, System.EventArgs e) //CHECKBOX2 _ CheckedChanged
        {
            ukladPeriod = checkBox2.Checked;
            pictureBox1.Invalidate();
            // Removing x momentum is offered only in periodic mode, the only mode in which the
            // tick applies it.
            checkBox3.Enabled = ukladPeriod;
        }

        private void button2_Click(object sender, System.EventArgs e) // BUTTON2
        {
            if(R.Length > 0)
            {
                // Ball 0 is placed at (0.8 Lpol, 0.8 Hpol) inside the box, and dt is set small for
                // this shot. The next tick then recomputes dt.
                R[0] = new WK2(0.8 * Lpol, 0.8 * Hpol);
                V[0] = new WK2(-2.0, 2.5);
                dt = 5.0e-5;
            }
        }

        private void radioButton1_CheckedChanged(object sender, System.EventArgs e) //RADIOBUTTON1 - CheckedChanged
        {
            twardeKule = radioButton1.Checked;
        }

        private void button3_Click(object sender, System.EventArgs e) // BUTTON 3
        {
            Okno.GraphicsBMP().Clear(System.Drawing.Color.White);
            pictureBox1.Invalidate();
        }
    }
}
