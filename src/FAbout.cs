/*
 * An about box: InitializeComponent builds a fixed dialog of centered bold labels and an OK
 * button, then the constructor overwrites the placeholder release label with the running
 * assembly's version. Clicking OK sets DialogResult, which closes the form when it is shown with
 * ShowDialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALTAVO
{
    public class FAbout : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Button cmdOK;
        internal System.Windows.Forms.Label label5;

        private System.ComponentModel.Container components = null;

        public FAbout()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            System.Version version =
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            int iMajor = version.Major;
            int iMinor = version.Minor;
            Label3.Text = String.Format("Release {0}.{1}", iMajor, iMinor);
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // components starts as null and is disposed only if something has been assigned to
                // it.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label4 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Label4
            // 
            this.Label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Label4.ForeColor = System.Drawing.SystemColors.Info;
            this.Label4.Location = new System.Drawing.Point(33, 144);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(296, 36);
            this.Label4.TabIndex = 9;
            this.Label4.Text = "Feb. 28. 2008";
            this.Label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Label3
            // 
            this.Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Label3.ForeColor = System.Drawing.SystemColors.Info;
            this.Label3.Location = new System.Drawing.Point(33, 112);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(296, 22);
            this.Label3.TabIndex = 8;
            this.Label3.Text = "Release X.X";
            this.Label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Label2
            // 
            this.Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Label2.ForeColor = System.Drawing.SystemColors.Info;
            this.Label2.Location = new System.Drawing.Point(33, 64);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(296, 22);
            this.Label2.TabIndex = 7;
            this.Label2.Text = "Sign System";
            this.Label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Label1
            // 
            this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Label1.ForeColor = System.Drawing.SystemColors.Info;
            this.Label1.Location = new System.Drawing.Point(33, 27);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(296, 22);
            this.Label1.TabIndex = 6;
            this.Label1.Text = "Contoso Signal Corp.";
            this.Label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.cmdOK.Location = new System.Drawing.Point(146, 187);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(72, 24);
            this.cmdOK.TabIndex = 5;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.Info;
            this.label5.Location = new System.Drawing.Point(33, 88);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(296, 22);
            this.label5.TabIndex = 10;
            this.label5.Text = "Portable Test Equipment Software";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // FAbout
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.Desktop;
            this.ClientSize = new System.Drawing.Size(362, 239);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.cmdOK);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About this PA-5 VALTAVO Software";
            this.ResumeLayout(false);

        }
        #endregion

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult ends a modal ShowDialog call with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
