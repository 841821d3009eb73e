/*
 * Sends a typed ASCII test string to one selected unit and shows what the unit reports back. The
 * click handler fills a request struct, locks the controls and passes the struct to the parent
 * form. ReceiveResponse is the matching reply path: it unlocks the controls and reports either a
 * failure or the returned text. Hiding the screen notifies the parent through ChildScrEND(1).
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using VALTAVO.Communication;

namespace VALTAVO
{
	public partial class FPatternTest : BaseForms.FChildBaseForm
	{
		/// <summary>
		/// Parent form that carries out SendRequest and is told when this screen is hidden.
		/// </summary>
		VALTAVOMain mParent;
		ListBox.ObjectCollection	mListboxItem;
		

		private System.Windows.Forms.GroupBox grpbx_EM;
		private System.Windows.Forms.RadioButton rdo_SDS2;
		private System.Windows.Forms.RadioButton rdo_IIS2;
		private System.Windows.Forms.RadioButton rdo_SDS1;
		private System.Windows.Forms.RadioButton rdo_EDS;
		private System.Windows.Forms.RadioButton rdo_IIS1;
		private System.Windows.Forms.GroupBox grpbx_Rq_Time;
		private System.Windows.Forms.Button btn_Exec;
		private System.Windows.Forms.TextBox txt_Rq_TXT;
		private System.Windows.Forms.Label label2;
		ListBox.SelectedObjectCollection	mListboxSelectedItem;
		private System.Windows.Forms.Label Label1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FPatternTest(VALTAVOMain form)
		{
			mParent	=	form;
		
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}	
		
		private FPatternTest()
		{
			

		}

		/// <summary>
		/// Acts only when the form has just become hidden. Showing the form does nothing here.
		/// </summary>
		public void	EnableTimer()
		{
			if(Visible == false)
				mParent.ChildScrEND(1);
		}

		/// <summary>
		/// Disabling a group box also disables the radio buttons and text box inside it.
		/// </summary>
		public void EnableControl(bool flag)
		{
			grpbx_EM.Enabled = flag;
			grpbx_Rq_Time.Enabled = flag;
			btn_Exec.Enabled = flag;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.Label1 = new System.Windows.Forms.Label();
			this.grpbx_EM = new System.Windows.Forms.GroupBox();
			this.rdo_SDS2 = new System.Windows.Forms.RadioButton();
			this.rdo_IIS2 = new System.Windows.Forms.RadioButton();
			this.rdo_SDS1 = new System.Windows.Forms.RadioButton();
			this.rdo_EDS = new System.Windows.Forms.RadioButton();
			this.rdo_IIS1 = new System.Windows.Forms.RadioButton();
			this.grpbx_Rq_Time = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txt_Rq_TXT = new System.Windows.Forms.TextBox();
			this.btn_Exec = new System.Windows.Forms.Button();
			this.grpbx_EM.SuspendLayout();
			this.grpbx_Rq_Time.SuspendLayout();
			this.SuspendLayout();
			// 
			// Label1
			// 
			this.Label1.AutoSize = true;
			this.Label1.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Label1.ForeColor = System.Drawing.SystemColors.Info;
			this.Label1.Location = new System.Drawing.Point(24, 24);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(435, 40);
			this.Label1.TabIndex = 52;
			this.Label1.Text = "PATTERN TEST EXECUTE";
			this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// grpbx_EM
			// 
			this.grpbx_EM.Controls.Add(this.rdo_SDS2);
			this.grpbx_EM.Controls.Add(this.rdo_IIS2);
			this.grpbx_EM.Controls.Add(this.rdo_SDS1);
			this.grpbx_EM.Controls.Add(this.rdo_EDS);
			this.grpbx_EM.Controls.Add(this.rdo_IIS1);
			this.grpbx_EM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grpbx_EM.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.grpbx_EM.Location = new System.Drawing.Point(104, 72);
			this.grpbx_EM.Name = "grpbx_EM";
			this.grpbx_EM.Size = new System.Drawing.Size(568, 48);
			this.grpbx_EM.TabIndex = 63;
			this.grpbx_EM.TabStop = false;
			this.grpbx_EM.Text = "Connect Equipment";
			// 
			// rdo_SDS2
			// 
			this.rdo_SDS2.Location = new System.Drawing.Point(384, 16);
			this.rdo_SDS2.Name = "rdo_SDS2";
			this.rdo_SDS2.Size = new System.Drawing.Size(56, 24);
			this.rdo_SDS2.TabIndex = 3;
			this.rdo_SDS2.Text = "SDS2";
			// 
			// rdo_IIS2
			// 
			this.rdo_IIS2.Location = new System.Drawing.Point(128, 16);
			this.rdo_IIS2.Name = "rdo_IIS2";
			this.rdo_IIS2.Size = new System.Drawing.Size(56, 24);
			this.rdo_IIS2.TabIndex = 1;
			this.rdo_IIS2.Text = "IIS2";
			// 
			// rdo_SDS1
			// 
			this.rdo_SDS1.Location = new System.Drawing.Point(256, 16);
			this.rdo_SDS1.Name = "rdo_SDS1";
			this.rdo_SDS1.Size = new System.Drawing.Size(56, 24);
			this.rdo_SDS1.TabIndex = 2;
			this.rdo_SDS1.Text = "SDS1";
			// 
			// rdo_EDS
			// 
			this.rdo_EDS.Location = new System.Drawing.Point(504, 16);
			this.rdo_EDS.Name = "rdo_EDS";
			this.rdo_EDS.Size = new System.Drawing.Size(56, 24);
			this.rdo_EDS.TabIndex = 4;
			this.rdo_EDS.Text = "EDS";
			// 
			// rdo_IIS1
			// 
			this.rdo_IIS1.Checked = true;
			this.rdo_IIS1.Location = new System.Drawing.Point(8, 16);
			this.rdo_IIS1.Name = "rdo_IIS1";
			this.rdo_IIS1.Size = new System.Drawing.Size(56, 24);
			this.rdo_IIS1.TabIndex = 0;
			this.rdo_IIS1.TabStop = true;
			this.rdo_IIS1.Text = "IIS1";
			// 
			// grpbx_Rq_Time
			// 
			this.grpbx_Rq_Time.Controls.Add(this.label2);
			this.grpbx_Rq_Time.Controls.Add(this.txt_Rq_TXT);
			this.grpbx_Rq_Time.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grpbx_Rq_Time.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.grpbx_Rq_Time.Location = new System.Drawing.Point(104, 136);
			this.grpbx_Rq_Time.Name = "grpbx_Rq_Time";
			this.grpbx_Rq_Time.Size = new System.Drawing.Size(568, 72);
			this.grpbx_Rq_Time.TabIndex = 64;
			this.grpbx_Rq_Time.TabStop = false;
			this.grpbx_Rq_Time.Text = "Requesting Test String";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.label2.Location = new System.Drawing.Point(376, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "(Max: 217 Bytes)";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txt_Rq_TXT
			// 
			this.txt_Rq_TXT.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txt_Rq_TXT.Location = new System.Drawing.Point(16, 24);
			this.txt_Rq_TXT.MaxLength = 217;
			this.txt_Rq_TXT.Name = "txt_Rq_TXT";
			this.txt_Rq_TXT.Size = new System.Drawing.Size(536, 21);
			this.txt_Rq_TXT.TabIndex = 5;
			this.txt_Rq_TXT.Text = "";
			// 
			// btn_Exec
			// 
			this.btn_Exec.BackColor = System.Drawing.SystemColors.Control;
			this.btn_Exec.Location = new System.Drawing.Point(312, 232);
			this.btn_Exec.Name = "btn_Exec";
			this.btn_Exec.Size = new System.Drawing.Size(152, 32);
			this.btn_Exec.TabIndex = 6;
			this.btn_Exec.Text = "SEND MESSAGE";
			this.btn_Exec.Click += new System.EventHandler(this.btn_Exec_Click);
			// 
			// FPatternTest
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(834, 671);
			this.Controls.Add(this.btn_Exec);
			this.Controls.Add(this.grpbx_Rq_Time);
			this.Controls.Add(this.grpbx_EM);
			this.Controls.Add(this.Label1);
			this.Name = "FPatternTest";
			this.Text = "PA-5 Sign Portable Test Equipment - Pattern Test Execute Screen -";
			this.VisibleChanged += new System.EventHandler(this.FPatternTest_VisibleChanged);
			this.grpbx_EM.ResumeLayout(false);
			this.grpbx_Rq_Time.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sends the test string to the chosen unit, with the controls locked until it answers.
		/// </summary>
		unsafe private void btn_Exec_Click(object sender, System.EventArgs e)
		{
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();
			byte[] text = System.Text.Encoding.ASCII.GetBytes(txt_Rq_TXT.Text);

			// An empty text box gives zero bytes, so nothing is sent.
			if(text.Length == 0)
			{
				MessageBox.Show(this, "Enter the test string.", "Pattern Test", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// IIS1 is the default when no other radio button is checked.
			request.unit = CConstCommPID.DIR_IIS1;
			if(rdo_IIS2.Checked)
				request.unit = CConstCommPID.DIR_IIS2;
			else if(rdo_SDS1.Checked)
				request.unit = CConstCommPID.DIR_SDS1;
			else if(rdo_SDS2.Checked)
				request.unit = CConstCommPID.DIR_SDS2;
			else if(rdo_EDS.Checked)
				request.unit = CConstCommPID.DIR_EDS;
			request.command = 7;
			// ASCII gives one byte per character (non-ASCII characters become '?'). A
			// 217-character string therefore stays 217 bytes, and the cap keeps the copy inside
			// the request's data buffer.
			request.length = Math.Min(text.Length, 217);
			System.Runtime.InteropServices.Marshal.Copy(text, 0, (IntPtr)request.data, request.length);
			EnableControl(false);
			// The controls stay locked until ReceiveResponse runs. If the send is refused, no
			// reply will arrive, so they are unlocked here.
			if(!mParent.SendRequest(&request))
			{
				EnableControl(true);
			}
		}

		/// <summary>
		/// Tells the user the text that the unit now shows.
		/// </summary>
		unsafe public void ReceiveResponse(_tCOM_RESPONSE_PARAM* rsp)
		{
			string unit = VALTAVO.Communication.CConstCommPID.UnitName(rsp->unit);

			EnableControl(true);
			// A status of 0x80 or above counts as no answer. For example, 0x81 shows the error box
			// and 0x00 shows the text.
			if(rsp->status >= 0x80)
			{
				MessageBox.Show(this, "No answer from " + unit + ".", "Pattern Test", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Decodes exactly rsp->length bytes of the reply data.
			MessageBox.Show(this, unit + " now shows \"" + System.Text.Encoding.ASCII.GetString(rsp->data, rsp->length) + "\".",
				"Pattern Test", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void FPatternTest_VisibleChanged(object sender, System.EventArgs e)
		{
			EnableTimer();
		}


	}
}
