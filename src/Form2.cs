/*
 * Builds a fixed-size "O programie" dialog entirely in code, holding a description label and a
 * single close button placed by hand for its 324 by 135 client area.
 */
namespace DynamikaMolekularna
{
    /// <summary>
    /// Okno "O programie".
    /// </summary>
    public class Form2 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;

        public Form2()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Size = new System.Drawing.Size(300, 80);
            this.label1.Text = "Dynamika molekularna\n\nSymulacja ruchu kul w pudle algorytmem Verleta prędkościowym: "
                + "twarde kule lub potencjał Lennarda-Jonesa, odbicia od ścian i między kulami.";
            this.button1.Location = new System.Drawing.Point(237, 100);
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.Text = "Zamknij";
            // With DialogResult.OK a click closes a dialog opened by ShowDialog without any Click
            // handler, and AcceptButton makes Enter act as that click.
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.AcceptButton = this.button1;
            this.ClientSize = new System.Drawing.Size(324, 135);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            // A fixed border with no maximize or minimize box keeps the window at the size the
            // hand-placed controls assume.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "O programie";
        }
    }
}
