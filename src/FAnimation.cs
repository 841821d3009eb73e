/*
 * Modal progress dialog with a marquee bar and an Abort button, which returns DialogResult.Abort.
 * The pattern given to the constructor picks the message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VALTAVO
{
	/// <summary>
	/// Modal dialog shown while a unit sends its data. Abort closes it with DialogResult.Abort;
	/// the screen that receives the data closes it with OK when the last frame has come.
	/// </summary>
	public class FAnimation : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnAbort;

		public FAnimation(AnimationPattern pattern)
		{
			InitializeComponent();
			// Only the Download pattern sets a message; any other pattern leaves the label blank.
			if(pattern == AnimationPattern.Download)
			{
				lblMessage.Text = "Downloading from the unit...";
			}
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnAbort = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(24, 16);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(248, 16);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(24, 40);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(248, 16);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// btnAbort
			// 
			this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btnAbort.Location = new System.Drawing.Point(104, 72);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.Size = new System.Drawing.Size(96, 24);
			this.btnAbort.Text = "Abort";
			// 
			// FAnimation
			// 
			this.ClientSize = new System.Drawing.Size(298, 110);
			this.ControlBox = false;
			this.Controls.Add(this.btnAbort);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "FAnimation";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Download";
			this.ResumeLayout(false);
		}
	}
}
