/*
 * Status panel on the left of the main window. It sends the connect request for a unit and turns
 * each answer into a coloured lamp. It also shows the current function path, the log-saved state
 * and whether the licence key is present. The main window drives it through these methods. Each
 * Change method writes a path into lbl_Function, and ChildScrEND clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BaseForms;
using VALTAVO.Communication;

namespace VALTAVO
{
	/// <summary>
	/// The panel at the left of the main window: a lamp for each unit's connection, the function
	/// in use, the state of the log shown and the licence key.
	/// </summary>
	public class FMainMenu : FChildBaseForm
	{
		private VALTAVOMain mParent;
		/// <summary>
		/// Holds one slot for each unit code from 0 to 7; slots 0, 5 and 6 stay null.
		/// </summary>
		private Label[] mLamps;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.GroupBox grpbx_Connect;
		private System.Windows.Forms.Label lbl_IIS1;
		private System.Windows.Forms.Label lamp_IIS1;
		private System.Windows.Forms.Label lbl_IIS2;
		private System.Windows.Forms.Label lamp_IIS2;
		private System.Windows.Forms.Label lbl_SDS1;
		private System.Windows.Forms.Label lamp_SDS1;
		private System.Windows.Forms.Label lbl_SDS2;
		private System.Windows.Forms.Label lamp_SDS2;
		private System.Windows.Forms.Label lbl_EDS;
		private System.Windows.Forms.Label lamp_EDS;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label lbl_Function;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label lbl_LogStatus;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.Label lbl_Wibu;

		public FMainMenu(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
			// Indexed by unit code.
			mLamps = new Label[] { null, lamp_IIS1, lamp_IIS2, lamp_SDS1, lamp_SDS2, null, null, lamp_EDS };
		}

		/// <summary>
		/// Sends command 1 to unit ptn through the main window; every other request field keeps its
		/// zero default.
		/// </summary>
		unsafe public void SendConnectRequest(int ptn)
		{
			// The request lives on this method's stack, so its address is valid only until this
			// method returns.
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();

			request.unit = ptn;
			request.command = 1;
			mParent.SendRequest(&request);
		}

		/// <summary>
		/// Lights the unit's lamp with its last answer to the connect request.
		/// </summary>
		unsafe public void ReceiveResponse(_tCOM_RESPONSE_PARAM* rsp)
		{
			Label lamp = mLamps[rsp->unit];

			// Status 0x80 and above, such as the timeout answer from CheckTimeout, shows NO
			// ANSWER. Otherwise the first data byte decides: status 0 with data[0] = 1 lights
			// READY, while data[0] = 0 or an empty answer lights NOT READY.
			if(rsp->status >= 0x80)
			{
				lamp.BackColor = Color.Red;
				lamp.Text = "NO ANSWER";
			}
			else if(rsp->length > 0 && rsp->data[0] == 1)
			{
				lamp.BackColor = Color.Lime;
				lamp.Text = "READY";
			}
			else
			{
				lamp.BackColor = Color.Yellow;
				lamp.Text = "NOT READY";
			}
		}

		/// <summary>
		/// Only the log screens have a log status.
		/// </summary>
		public void RefreshLogStatus(Child child)
		{
			// Hist and STestDL keep the status they set themselves; any other screen shows "----"
			// through the value 255.
			if(child != Child.Hist && child != Child.STestDL)
			{
				SetSavedStatus(255);
			}
		}

		/// <summary>
		/// Whichever child is given, the status comes from state alone.
		/// </summary>
		public void RefreshLogStatus(Child child, int state)
		{
			SetSavedStatus(state);
		}

		/// <summary>
		/// 255: no log, 0: not saved, 1: saved.
		/// </summary>
		public void SetSavedStatus(int state)
		{
			// Any value other than 0 or 1 shows "----", not just 255.
			switch(state)
			{
				case 0:
					lbl_LogStatus.Text = "NOT SAVED";
					break;
				case 1:
					lbl_LogStatus.Text = "SAVED";
					break;
				default:
					lbl_LogStatus.Text = "----";
					break;
			}
		}

		public void SetWibuPresence(bool flag)
		{
			lbl_Wibu.Text = flag ? "PRESENT" : "NOT PRESENT";
		}

		private void ShowFunction(string text)
		{
			lbl_Function.Text = text;
		}

		public void ChangeOtherFunctions(Child child) { ShowFunction("Maintenance > Other functions > LOG"); }
		public void ChangeOtherAdmin(Child child) { ShowFunction("Administration > Other functions"); }
		/// <summary>
		/// Any child other than Hist shows VIEW FILE, not only ViewFile.
		/// </summary>
		public void ChangeLogSelect(Child child) { ShowFunction("Maintenance > LOG > " + (child == Child.Hist ? "HISTORICAL DATA" : "VIEW FILE")); }
		/// <summary>
		/// Any child other than STestDL shows PATTERN TEST.
		/// </summary>
		public void ChangeTestSelect(Child child) { ShowFunction("Maintenance > Test > " + (child == Child.STestDL ? "SELF TEST" : "PATTERN TEST")); }
		public void ChangeSoftDNSelect(Child child) { ShowFunction("Administration > Software Download > Download from VALTAVO"); }
		public void ChangeSWVer(Child child) { ShowFunction("Maintenance > System SW Version"); }
		public void ChangeLog(Child child) { ShowFunction("Maintenance > LOG"); }
		public void ChangeTest(Child child) { ShowFunction("Maintenance > Test"); }
		public void ChangeMonitoring(Child child) { ShowFunction("Maintenance > Unit-ID"); }
		public void ChangeOtherMainte(Child child) { ShowFunction("Maintenance > Other functions"); }
		public void ChangeSoftDown(Child child) { ShowFunction("Administration > Software Download"); }
		public void ChangeAdminMainte(Child child) { ShowFunction("Administration > Other functions"); }
		public void ChangeAddToSW(Child child) { ShowFunction("Administration > Add to SW"); }
		public void ChildScrEND(Child child) { ShowFunction(""); }

		/// <summary>
		/// Each lamp starts grey with "----" until its first answer arrives; lbl_Function and
		/// lbl_Wibu start with no text.
		/// </summary>
		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.grpbx_Connect = new System.Windows.Forms.GroupBox();
			this.lbl_IIS1 = new System.Windows.Forms.Label();
			this.lamp_IIS1 = new System.Windows.Forms.Label();
			this.lbl_IIS2 = new System.Windows.Forms.Label();
			this.lamp_IIS2 = new System.Windows.Forms.Label();
			this.lbl_SDS1 = new System.Windows.Forms.Label();
			this.lamp_SDS1 = new System.Windows.Forms.Label();
			this.lbl_SDS2 = new System.Windows.Forms.Label();
			this.lamp_SDS2 = new System.Windows.Forms.Label();
			this.lbl_EDS = new System.Windows.Forms.Label();
			this.lamp_EDS = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.lbl_Function = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.lbl_LogStatus = new System.Windows.Forms.Label();
			this.Label4 = new System.Windows.Forms.Label();
			this.lbl_Wibu = new System.Windows.Forms.Label();
			this.grpbx_Connect.SuspendLayout();
			this.SuspendLayout();
			// 
			// Label1
			// 
			this.Label1.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Label1.ForeColor = System.Drawing.SystemColors.Info;
			this.Label1.Location = new System.Drawing.Point(8, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(148, 32);
			this.Label1.Text = "MAIN MENU";
			// 
			// grpbx_Connect
			// 
			this.grpbx_Connect.Controls.Add(this.lbl_IIS1);
			this.grpbx_Connect.Controls.Add(this.lamp_IIS1);
			this.grpbx_Connect.Controls.Add(this.lbl_IIS2);
			this.grpbx_Connect.Controls.Add(this.lamp_IIS2);
			this.grpbx_Connect.Controls.Add(this.lbl_SDS1);
			this.grpbx_Connect.Controls.Add(this.lamp_SDS1);
			this.grpbx_Connect.Controls.Add(this.lbl_SDS2);
			this.grpbx_Connect.Controls.Add(this.lamp_SDS2);
			this.grpbx_Connect.Controls.Add(this.lbl_EDS);
			this.grpbx_Connect.Controls.Add(this.lamp_EDS);
			this.grpbx_Connect.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grpbx_Connect.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.grpbx_Connect.Location = new System.Drawing.Point(8, 64);
			this.grpbx_Connect.Name = "grpbx_Connect";
			this.grpbx_Connect.Size = new System.Drawing.Size(148, 168);
			this.grpbx_Connect.Text = "Connection";
			// 
			// lbl_IIS1
			// 
			this.lbl_IIS1.Location = new System.Drawing.Point(8, 24);
			this.lbl_IIS1.Name = "lbl_IIS1";
			this.lbl_IIS1.Size = new System.Drawing.Size(40, 24);
			this.lbl_IIS1.Text = "IIS1";
			this.lbl_IIS1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lamp_IIS1
			// 
			this.lamp_IIS1.BackColor = System.Drawing.Color.Gray;
			this.lamp_IIS1.ForeColor = System.Drawing.Color.Black;
			this.lamp_IIS1.Location = new System.Drawing.Point(52, 24);
			this.lamp_IIS1.Name = "lamp_IIS1";
			this.lamp_IIS1.Size = new System.Drawing.Size(88, 24);
			this.lamp_IIS1.Text = "----";
			this.lamp_IIS1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_IIS2
			// 
			this.lbl_IIS2.Location = new System.Drawing.Point(8, 52);
			this.lbl_IIS2.Name = "lbl_IIS2";
			this.lbl_IIS2.Size = new System.Drawing.Size(40, 24);
			this.lbl_IIS2.Text = "IIS2";
			this.lbl_IIS2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lamp_IIS2
			// 
			this.lamp_IIS2.BackColor = System.Drawing.Color.Gray;
			this.lamp_IIS2.ForeColor = System.Drawing.Color.Black;
			this.lamp_IIS2.Location = new System.Drawing.Point(52, 52);
			this.lamp_IIS2.Name = "lamp_IIS2";
			this.lamp_IIS2.Size = new System.Drawing.Size(88, 24);
			this.lamp_IIS2.Text = "----";
			this.lamp_IIS2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_SDS1
			// 
			this.lbl_SDS1.Location = new System.Drawing.Point(8, 80);
			this.lbl_SDS1.Name = "lbl_SDS1";
			this.lbl_SDS1.Size = new System.Drawing.Size(40, 24);
			this.lbl_SDS1.Text = "SDS1";
			this.lbl_SDS1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lamp_SDS1
			// 
			this.lamp_SDS1.BackColor = System.Drawing.Color.Gray;
			this.lamp_SDS1.ForeColor = System.Drawing.Color.Black;
			this.lamp_SDS1.Location = new System.Drawing.Point(52, 80);
			this.lamp_SDS1.Name = "lamp_SDS1";
			this.lamp_SDS1.Size = new System.Drawing.Size(88, 24);
			this.lamp_SDS1.Text = "----";
			this.lamp_SDS1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_SDS2
			// 
			this.lbl_SDS2.Location = new System.Drawing.Point(8, 108);
			this.lbl_SDS2.Name = "lbl_SDS2";
			this.lbl_SDS2.Size = new System.Drawing.Size(40, 24);
			this.lbl_SDS2.Text = "SDS2";
			this.lbl_SDS2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lamp_SDS2
			// 
			this.lamp_SDS2.BackColor = System.Drawing.Color.Gray;
			this.lamp_SDS2.ForeColor = System.Drawing.Color.Black;
			this.lamp_SDS2.Location = new System.Drawing.Point(52, 108);
			this.lamp_SDS2.Name = "lamp_SDS2";
			this.lamp_SDS2.Size = new System.Drawing.Size(88, 24);
			this.lamp_SDS2.Text = "----";
			this.lamp_SDS2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_EDS
			// 
			this.lbl_EDS.Location = new System.Drawing.Point(8, 136);
			this.lbl_EDS.Name = "lbl_EDS";
			this.lbl_EDS.Size = new System.Drawing.Size(40, 24);
			this.lbl_EDS.Text = "EDS";
			this.lbl_EDS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lamp_EDS
			// 
			this.lamp_EDS.BackColor = System.Drawing.Color.Gray;
			this.lamp_EDS.ForeColor = System.Drawing.Color.Black;
			this.lamp_EDS.Location = new System.Drawing.Point(52, 136);
			this.lamp_EDS.Name = "lamp_EDS";
			this.lamp_EDS.Size = new System.Drawing.Size(88, 24);
			this.lamp_EDS.Text = "----";
			this.lamp_EDS.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Label2
			// 
			this.Label2.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.Label2.Location = new System.Drawing.Point(8, 248);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(148, 20);
			this.Label2.Text = "Function";
			// 
			// lbl_Function
			// 
			this.lbl_Function.BackColor = System.Drawing.SystemColors.Info;
			this.lbl_Function.Location = new System.Drawing.Point(8, 268);
			this.lbl_Function.Name = "lbl_Function";
			this.lbl_Function.Size = new System.Drawing.Size(148, 64);
			// 
			// Label3
			// 
			this.Label3.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.Label3.Location = new System.Drawing.Point(8, 344);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(148, 20);
			this.Label3.Text = "Log";
			// 
			// lbl_LogStatus
			// 
			this.lbl_LogStatus.BackColor = System.Drawing.SystemColors.Info;
			this.lbl_LogStatus.Location = new System.Drawing.Point(8, 364);
			this.lbl_LogStatus.Name = "lbl_LogStatus";
			this.lbl_LogStatus.Size = new System.Drawing.Size(148, 24);
			this.lbl_LogStatus.Text = "----";
			// 
			// Label4
			// 
			this.Label4.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.Label4.Location = new System.Drawing.Point(8, 400);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(148, 20);
			this.Label4.Text = "Licence key";
			// 
			// lbl_Wibu
			// 
			this.lbl_Wibu.BackColor = System.Drawing.SystemColors.Info;
			this.lbl_Wibu.Location = new System.Drawing.Point(8, 420);
			this.lbl_Wibu.Name = "lbl_Wibu";
			this.lbl_Wibu.Size = new System.Drawing.Size(148, 24);
			// 
			// FMainMenu
			// 
			this.ClientSize = new System.Drawing.Size(164, 671);
			this.Controls.Add(this.lbl_Wibu);
			this.Controls.Add(this.Label4);
			this.Controls.Add(this.lbl_LogStatus);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.lbl_Function);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.grpbx_Connect);
			this.Controls.Add(this.Label1);
			this.Name = "FMainMenu";
			this.Text = "Main Menu";
			this.grpbx_Connect.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
