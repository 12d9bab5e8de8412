/*
 * Hosts a small tool window in MicroStation through the Adapter base, where the user types a
 * tolerance and thins the current selection. Tolerance_KeyPress limits typing to digits, backspace
 * and one decimal mark. Thin_Click turns that mark into the culture's separator, parses the text
 * and passes the value in master units to Action.Selection.
 */
using System;
using System.Linq;
using System.Windows.Forms;
namespace thinelement
{
    public class GUI : Bentley.MstnPlatformNET.WinForms.Adapter
    {
        private Label Label_Tolerance;
        private TextBox Tolerance;
        private Button Thin;
        private System.ComponentModel.IContainer components = null;

        public GUI()
        {
            InitializeComponent();
        }

        private void Thin_Click(object sender, EventArgs e)
        {
            // Both '.' and ',' are rewritten to the culture's separator so either mark parses; for
            // example, "0.01" becomes "0,01" where the separator is a comma.
            string ds = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; //Разделитель дробной части в числе в данной культуре (у меня - ",")
            Tolerance.Text = Tolerance.Text.Replace(",", ds);
            Tolerance.Text = Tolerance.Text.Replace(".", ds);
            double tol;
            // Text that is no number, such as an empty box or a lone separator, becomes 0 and is
            // written back.
            if (!double.TryParse(Tolerance.Text, out tol))
            {
                tol = 0;
                Tolerance.Text = tol.ToString();
            }
            Action.Selection(tol);
        }

        private void Tolerance_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Codes 48 to 57 are the digits, 8 is backspace, 44 is ',' and 46 is '.', and any
            // other key is swallowed.
            if (!((e.KeyChar > 47 && e.KeyChar < 58) || e.KeyChar == 8 || e.KeyChar == 44 || e.KeyChar == 46))
                e.Handled = true;
            // A second decimal mark of either kind is refused once the text already holds one.
            if (e.KeyChar == 44 && (Tolerance.Text.Contains('.') || Tolerance.Text.Contains(',')))
                e.Handled = true;
            if (e.KeyChar == 46 && (Tolerance.Text.Contains('.') || Tolerance.Text.Contains(',')))
                e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.Label_Tolerance = new System.Windows.Forms.Label();
            this.Tolerance = new System.Windows.Forms.TextBox();
            this.Thin = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label_Tolerance
            // 
            this.Label_Tolerance.AutoSize = true;
            this.Label_Tolerance.Location = new System.Drawing.Point(12, 21);
            this.Label_Tolerance.Name = "Label_Tolerance";
            this.Label_Tolerance.Size = new System.Drawing.Size(72, 17);
            this.Label_Tolerance.TabIndex = 0;
            this.Label_Tolerance.Text = "Tolerance";
            // 
            // Tolerance
            // 
            this.Tolerance.Location = new System.Drawing.Point(90, 18);
            this.Tolerance.Name = "Tolerance";
            this.Tolerance.Size = new System.Drawing.Size(85, 22);
            this.Tolerance.TabIndex = 1;
            this.Tolerance.Text = "0.01";
            this.Tolerance.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Tolerance_KeyPress);
            // 
            // Thin
            // 
            this.Thin.Location = new System.Drawing.Point(194, 13);
            this.Thin.Name = "Thin";
            this.Thin.Size = new System.Drawing.Size(80, 33);
            this.Thin.TabIndex = 2;
            this.Thin.Text = "Thin";
            this.Thin.UseVisualStyleBackColor = true;
            this.Thin.Click += new System.EventHandler(this.Thin_Click);
            // 
            // GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 61);
            this.Controls.Add(this.Thin);
            this.Controls.Add(this.Tolerance);
            this.Controls.Add(this.Label_Tolerance);
            this.Name = "GUI";
            this.Text = "Thin element";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
