using System;
using System.Drawing;
using System.Windows.Forms;
using BaseForms;

namespace VALTAVO
{
	/// <summary>
	/// Maintenance > Other functions: LOG leads to the log select screen.
	/// </summary>
	public class FOtherMainte : FChildBaseForm
	{
		private VALTAVOMain mParent;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Button btn_Log;

		public FOtherMainte(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.btn_Log = new System.Windows.Forms.Button();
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
			this.Label1.Text = "OTHER FUNCTIONS";
			// 
			// btn_Log
			// 
			this.btn_Log.BackColor = System.Drawing.SystemColors.Control;
			this.btn_Log.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btn_Log.Location = new System.Drawing.Point(232, 120);
			this.btn_Log.Name = "btn_Log";
			this.btn_Log.Size = new System.Drawing.Size(328, 48);
			this.btn_Log.TabIndex = 0;
			this.btn_Log.Text = "LOG";
			this.btn_Log.Click += new System.EventHandler(this.btn_Log_Click);
			// 
			// FOtherMainte
			// 
			this.Controls.Add(this.btn_Log);
			this.Controls.Add(this.Label1);
			this.Name = "FOtherMainte";
			this.Text = "PA-5 Sign Portable Test Equipment - Other Functions Screen -";
			this.ResumeLayout(false);
		}

		private void btn_Log_Click(object sender, System.EventArgs e)
		{
			mParent.ActivateChild(Child.LogSelect);
			mParent.ChangeOtherFunctions(1);
		}
	}
}
