/*
 * Log menu screen with two large buttons. Each button asks the main window to show its screen,
 * then calls ChangeLogSelect on it with the same value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BaseForms;

namespace VALTAVO
{
	/// <summary>
	/// Chooses between downloading a unit's historical data and viewing a saved log file.
	/// </summary>
	public class FLogSelect : FChildBaseForm
	{
		private VALTAVOMain mParent;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Button btn_Hist;
		private System.Windows.Forms.Button btn_ViewFile;

		public FLogSelect(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.btn_Hist = new System.Windows.Forms.Button();
			this.btn_ViewFile = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// Label1
			// 
			this.Label1.AutoSize = true;
			this.Label1.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Label1.ForeColor = System.Drawing.SystemColors.Info;
			this.Label1.Location = new System.Drawing.Point(24, 24);
			this.Label1.Name = "Label1";
			this.Label1.TabIndex = 10;
			this.Label1.Text = "LOG";
			// 
			// btn_Hist
			// 
			this.btn_Hist.BackColor = System.Drawing.SystemColors.Control;
			this.btn_Hist.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btn_Hist.Location = new System.Drawing.Point(232, 120);
			this.btn_Hist.Name = "btn_Hist";
			this.btn_Hist.Size = new System.Drawing.Size(328, 48);
			this.btn_Hist.TabIndex = 0;
			this.btn_Hist.Text = "HISTORICAL DATA";
			this.btn_Hist.Click += new System.EventHandler(this.btn_Hist_Click);
			// 
			// btn_ViewFile
			// 
			this.btn_ViewFile.BackColor = System.Drawing.SystemColors.Control;
			this.btn_ViewFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btn_ViewFile.Location = new System.Drawing.Point(232, 192);
			this.btn_ViewFile.Name = "btn_ViewFile";
			this.btn_ViewFile.Size = new System.Drawing.Size(328, 48);
			this.btn_ViewFile.TabIndex = 1;
			this.btn_ViewFile.Text = "VIEW FILE";
			this.btn_ViewFile.Click += new System.EventHandler(this.btn_ViewFile_Click);
			// 
			// FLogSelect
			// 
			this.Controls.Add(this.btn_Hist);
			this.Controls.Add(this.btn_ViewFile);
			this.Controls.Add(this.Label1);
			this.Name = "FLogSelect";
			this.Text = "PA-5 Sign Portable Test Equipment - Log Select Screen -";
			this.ResumeLayout(false);
		}

		private void btn_Hist_Click(object sender, System.EventArgs e)
		{
			// Both buttons pass 1 to ChangeLogSelect, so only the Child given to ActivateChild
			// tells the two choices apart.
			mParent.ActivateChild(Child.Hist);
			mParent.ChangeLogSelect(1);
		}

		private void btn_ViewFile_Click(object sender, System.EventArgs e)
		{
			mParent.ActivateChild(Child.ViewFile);
			mParent.ChangeLogSelect(1);
		}
	}
}
