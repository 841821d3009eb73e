using System;
using System.Drawing;
using System.Windows.Forms;
using BaseForms;
using VALTAVO.Communication;

namespace VALTAVO
{
	/// <summary>
	/// Maintenance > Unit-ID: each unit's id, inputs and outputs, asked for while the screen is
	/// shown.
	/// </summary>
	public class FMonitoring : FChildBaseForm
	{
		private VALTAVOMain mParent;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.ListBox listBox_Unit;

		public FMonitoring(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
			foreach(int ptn in new int[] { 1, 2, 3, 4, 7 })
			{
				listBox_Unit.Items.Add(string.Format("{0,-10}----", CConstCommPID.UnitName(ptn)));
			}
		}

		unsafe public void SendIOStatusRequest(int ptn)
		{
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();

			request.unit = ptn;
			request.command = 2;
			mParent.SendRequest(&request);
		}

		/// <summary>
		/// Writes the unit's line: id, inputs and outputs in hex, or that it did not answer.
		/// </summary>
		unsafe public void ReceiveResponse(_tCOM_RESPONSE_PARAM* rsp)
		{
			string line;

			if(rsp->status >= 0x80 || rsp->length < 5)
			{
				line = string.Format("{0,-10}NO ANSWER", CConstCommPID.UnitName(rsp->unit));
			}
			else
			{
				line = string.Format("{0,-10}{1,-10:X2}{2,-10:X4}{3:X4}", CConstCommPID.UnitName(rsp->unit),
					rsp->data[0], rsp->data[1] << 8 | rsp->data[2], rsp->data[3] << 8 | rsp->data[4]);
			}
			listBox_Unit.Items[rsp->unit == CConstCommPID.DIR_EDS ? 4 : rsp->unit - 1] = line;
		}

		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.listBox_Unit = new System.Windows.Forms.ListBox();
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
			this.Label1.Text = "UNIT-ID";
			// 
			// Label2
			// 
			this.Label2.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label2.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Label2.ForeColor = System.Drawing.SystemColors.Info;
			this.Label2.Location = new System.Drawing.Point(24, 96);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(728, 24);
			this.Label2.Text = "UNIT      UNIT ID   INPUTS    OUTPUTS";
			this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listBox_Unit
			// 
			this.listBox_Unit.BackColor = System.Drawing.SystemColors.Info;
			this.listBox_Unit.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.listBox_Unit.ItemHeight = 16;
			this.listBox_Unit.Location = new System.Drawing.Point(24, 120);
			this.listBox_Unit.Name = "listBox_Unit";
			this.listBox_Unit.Size = new System.Drawing.Size(728, 96);
			// 
			// FMonitoring
			// 
			this.Controls.Add(this.listBox_Unit);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.Label1);
			this.Name = "FMonitoring";
			this.Text = "PA-5 Sign Portable Test Equipment - Unit-ID Screen -";
			this.ResumeLayout(false);
		}
	}
}
