/*
 * Lets the operator pick a unit (IIS1, IIS2, SDS1, SDS2 or EDS) and a version type, compare the
 * versions the unit reports with the version of the stored image, and then download that image.
 * Get Version Info stores the unit in the shared Module.SoftDLUnit and sends a version request
 * through the parent form. It locks the controls, and ReceiveResponse fills the upper list and
 * unlocks them again. The lower list is rebuilt from the leading version record of the store's
 * image each time the form is activated or a radio button changes. Download passes the unit/type
 * pattern through the parent's mFilePtn and starts the progress window, which gets the replies to
 * commands 14 to 18 through ReceiveResponse2.
 */
namespace VALTAVO
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;


	using VALTAVO ;
	using VALTAVO.Logs ;
	using VALTAVO.Communication;

	/// <summary>
	/// PTEからダウンロードフォーム
	/// </summary>
	public partial class FSoftDLfromVALTAVO : BaseForms.FChildBaseForm
	{
		#region UI部品
		private Label label4;
		private Label label5;
		private ListBox listBox_Version2;
		private GroupBox grpbx_EM;
		private RadioButton rdo_IIS1;
		private RadioButton rdo_EDS;
		private RadioButton rdo_SDS1;
		private RadioButton rdo_IIS2;
		private RadioButton rdo_SDS2;
		private Button btn_GetVerInf;
		private Button btn_DLSlctSW;
		private GroupBox grpbx_DType;
		private RadioButton rdo_Data;
		private RadioButton rdo_Soft;
		private RadioButton rdo_Boot;
		private ListBox.SelectedObjectCollection mListboxSelectedItem;
		private Label Label1;
		private Label Label3;
		private Label Label2;
		private ListBox listBox_Version;
		private System.ComponentModel.Container components;
		#endregion

		private VALTAVOMain				mParent;		// 親画面のクラス
		/// <summary>
		/// Progress window made once in the constructor and reused for every download. It runs
		/// StartDownload and takes the download replies.
		/// </summary>
		private FProgress			mProgress;

		private String[] version;	// バージョン情報を格納
		private LogData mLogData;
		/// <summary>
		/// Holds the upper list's Items collection. SelectAll and ExistItem assign it again on each
		/// call.
		/// </summary>
		private ListBox.ObjectCollection mListboxItem;

		/// <summary>
		/// フォームの初期化を行います
		/// </summary>
		public FSoftDLfromVALTAVO(VALTAVOMain form)
		{
			mParent = form;			// 親画面を設定します
			mProgress = new FProgress(mParent);
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}


		private FSoftDLfromVALTAVO()
				{
				}

		public unsafe void ReceiveResponse2(_tCOM_RESPONSE_PARAM* pResponse)
		{

				// Only replies to commands 14 to 18 go to the progress window; every other reply
				// is ignored by this form.
				if (pResponse->command >= 14 && pResponse->command <= 18)
				{
					mProgress.ReceiveResponse(pResponse);
				}
		}

		/// <summary>
		/// Selects the last row, then sends Shift+Home to the focused list so the selection reaches
		/// the first row. This works because the list uses MultiExtended mode. The list needs at
		/// least one item (see ExistItem), since an empty list gives SetSelected an index of -1.
		/// </summary>
		public void SelectAll()
		{
			mListboxItem = listBox_Version.Items;
			this.listBox_Version.BeginUpdate();

			this.listBox_Version.Focus();
			this.listBox_Version.SetSelected(this.listBox_Version.Items.Count - 1, true);
			// SendKeys queues the keystroke for the control that has focus, so the Focus call
			// above must come first.
			SendKeys.Send("+{HOME}");

			this.listBox_Version.EndUpdate();
		}

		/// <summary>
		/// タイマーの再開
		/// </summary>
		public void EnableTimer()
		{			// 暗に自身がOFFになっていれば

			// Runs on every VisibleChanged, so only the change to hidden reaches the parent.
			if (this.Visible == false)
			{
				mParent.ChildScrEND(1);		// デフォルトのタイマーをONにします
			}
		}

		/// <summary>
		/// 制御ボタンのENABLE/DISABLE制御
		/// </summary>
		public void EnableControl(bool Flg)
		{
			// Locks or unlocks every input while a version request is outstanding. Labels are left
			// alone.
			this.btn_GetVerInf.Enabled = Flg;
			this.grpbx_EM.Enabled = Flg;
			this.grpbx_DType.Enabled = Flg;
			this.listBox_Version.Enabled = Flg;
			this.listBox_Version2.Enabled = Flg;
			this.btn_DLSlctSW.Enabled = Flg;
		}

		public bool ExistItem
		{
			get
			{
				mListboxItem = listBox_Version.Items;
				if (mListboxItem.Count > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// SelectedIndex is -1 only when no row of the upper list is selected.
		/// </summary>
		public bool SelectedItem
		{
			get
			{
				if (listBox_Version.SelectedIndex != -1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// リソースの後始末をします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}



		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.listBox_Version = new System.Windows.Forms.ListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.listBox_Version2 = new System.Windows.Forms.ListBox();
			this.btn_DLSlctSW = new System.Windows.Forms.Button();
			this.grpbx_EM = new System.Windows.Forms.GroupBox();
			this.rdo_SDS2 = new System.Windows.Forms.RadioButton();
			this.rdo_IIS2 = new System.Windows.Forms.RadioButton();
			this.rdo_SDS1 = new System.Windows.Forms.RadioButton();
			this.rdo_EDS = new System.Windows.Forms.RadioButton();
			this.rdo_IIS1 = new System.Windows.Forms.RadioButton();
			this.btn_GetVerInf = new System.Windows.Forms.Button();
			this.grpbx_DType = new System.Windows.Forms.GroupBox();
			this.rdo_Boot = new System.Windows.Forms.RadioButton();
			this.rdo_Data = new System.Windows.Forms.RadioButton();
			this.rdo_Soft = new System.Windows.Forms.RadioButton();
			this.grpbx_EM.SuspendLayout();
			this.grpbx_DType.SuspendLayout();
            base.SuspendLayout();
			// 
			// Label1
			// 
			this.Label1.AutoSize = true;
			this.Label1.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Label1.ForeColor = System.Drawing.SystemColors.Info;
			this.Label1.Location = new System.Drawing.Point(24, 24);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(596, 40);
			this.Label1.TabIndex = 52;
			this.Label1.Text = "SOFTWARE DOWNLOAD FROM VALTAVO";
			this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// Label3
			// 
			this.Label3.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Label3.ForeColor = System.Drawing.SystemColors.Info;
			this.Label3.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.Label3.Location = new System.Drawing.Point(24, 176);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(728, 24);
			this.Label3.TabIndex = 51;
			this.Label3.Text = "SOFTWARE LOADED INTO THE TRAIN";
			this.Label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Label2
			// 
			this.Label2.BackColor = System.Drawing.SystemColors.HotTrack;
			this.Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Label2.ForeColor = System.Drawing.SystemColors.Info;
			this.Label2.Location = new System.Drawing.Point(24, 200);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(728, 24);
			this.Label2.TabIndex = 50;
			this.Label2.Text = "PART.NO   VERSION   NOTES";
			this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listBox_Version
			// 
			this.listBox_Version.BackColor = System.Drawing.SystemColors.Info;
			this.listBox_Version.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listBox_Version.ItemHeight = 14;
			this.listBox_Version.Location = new System.Drawing.Point(24, 224);
			this.listBox_Version.Name = "listBox_Version";
			this.listBox_Version.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBox_Version.Size = new System.Drawing.Size(728, 88);
			this.listBox_Version.TabIndex = 9;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.SystemColors.HotTrack;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.ForeColor = System.Drawing.SystemColors.Info;
			this.label4.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.label4.Location = new System.Drawing.Point(24, 328);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(728, 24);
			this.label4.TabIndex = 57;
			this.label4.Text = "DOWNLOADABLE SOFTWARE";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.SystemColors.HotTrack;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.ForeColor = System.Drawing.SystemColors.Info;
			this.label5.Location = new System.Drawing.Point(24, 352);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(728, 24);
			this.label5.TabIndex = 56;
			this.label5.Text = "PART.NO   VERSION   NOTES";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listBox_Version2
			// 
			this.listBox_Version2.BackColor = System.Drawing.SystemColors.Info;
			this.listBox_Version2.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listBox_Version2.ItemHeight = 14;
			this.listBox_Version2.Location = new System.Drawing.Point(24, 376);
			this.listBox_Version2.Name = "listBox_Version2";
			this.listBox_Version2.Size = new System.Drawing.Size(728, 116);
			this.listBox_Version2.TabIndex = 10;
			// 
			// btn_DLSlctSW
			// 
			this.btn_DLSlctSW.BackColor = System.Drawing.SystemColors.Control;
			this.btn_DLSlctSW.Location = new System.Drawing.Point(584, 544);
			this.btn_DLSlctSW.Name = "btn_DLSlctSW";
			this.btn_DLSlctSW.Size = new System.Drawing.Size(168, 48);
			this.btn_DLSlctSW.TabIndex = 11;
			this.btn_DLSlctSW.Text = "DOWNLOAD SELECTED SOFTWARE";
			this.btn_DLSlctSW.Click += new System.EventHandler(this.btn_DLSlctSW_Click);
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
			this.grpbx_EM.TabIndex = 61;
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
			this.rdo_SDS2.CheckedChanged += new System.EventHandler(this.rdo_SDS2_CheckedChanged);
			// 
			// rdo_IIS2
			// 
			this.rdo_IIS2.Location = new System.Drawing.Point(128, 16);
			this.rdo_IIS2.Name = "rdo_IIS2";
			this.rdo_IIS2.Size = new System.Drawing.Size(56, 24);
			this.rdo_IIS2.TabIndex = 1;
			this.rdo_IIS2.Text = "IIS2";
			this.rdo_IIS2.CheckedChanged += new System.EventHandler(this.rdo_IIS2_CheckedChanged);
			// 
			// rdo_SDS1
			// 
			this.rdo_SDS1.Location = new System.Drawing.Point(256, 16);
			this.rdo_SDS1.Name = "rdo_SDS1";
			this.rdo_SDS1.Size = new System.Drawing.Size(56, 24);
			this.rdo_SDS1.TabIndex = 2;
			this.rdo_SDS1.Text = "SDS1";
			this.rdo_SDS1.CheckedChanged += new System.EventHandler(this.rdo_SDS1_CheckedChanged);
			// 
			// rdo_EDS
			// 
			this.rdo_EDS.Location = new System.Drawing.Point(504, 16);
			this.rdo_EDS.Name = "rdo_EDS";
			this.rdo_EDS.Size = new System.Drawing.Size(56, 24);
			this.rdo_EDS.TabIndex = 4;
			this.rdo_EDS.Text = "EDS";
			this.rdo_EDS.CheckedChanged += new System.EventHandler(this.rdo_EDS_CheckedChanged);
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
			this.rdo_IIS1.CheckedChanged += new System.EventHandler(this.rdo_IIS1_CheckedChanged);
			// 
			// btn_GetVerInf
			// 
			this.btn_GetVerInf.BackColor = System.Drawing.SystemColors.Control;
			this.btn_GetVerInf.Location = new System.Drawing.Point(616, 184);
			this.btn_GetVerInf.Name = "btn_GetVerInf";
			this.btn_GetVerInf.Size = new System.Drawing.Size(112, 32);
			this.btn_GetVerInf.TabIndex = 8;
			this.btn_GetVerInf.Text = "Get Version Info.";
			this.btn_GetVerInf.Click += new System.EventHandler(this.btn_GetVerInf_Click);
			// 
			// grpbx_DType
			// 
			this.grpbx_DType.Controls.Add(this.rdo_Boot);
			this.grpbx_DType.Controls.Add(this.rdo_Data);
			this.grpbx_DType.Controls.Add(this.rdo_Soft);
			this.grpbx_DType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grpbx_DType.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.grpbx_DType.Location = new System.Drawing.Point(104, 120);
			this.grpbx_DType.Name = "grpbx_DType";
			this.grpbx_DType.Size = new System.Drawing.Size(568, 48);
			this.grpbx_DType.TabIndex = 64;
			this.grpbx_DType.TabStop = false;
			this.grpbx_DType.Text = "Version Information Type";
			// 
			// rdo_Boot
			// 
			this.rdo_Boot.Enabled = false;
			this.rdo_Boot.Location = new System.Drawing.Point(256, 16);
			this.rdo_Boot.Name = "rdo_Boot";
			this.rdo_Boot.Size = new System.Drawing.Size(96, 24);
			this.rdo_Boot.TabIndex = 6;
			this.rdo_Boot.Text = "Boot";
			this.rdo_Boot.Visible = false;
			this.rdo_Boot.CheckedChanged += new System.EventHandler(this.rdo_Boot_CheckedChanged);
			// 
			// rdo_Data
			// 
			this.rdo_Data.Location = new System.Drawing.Point(384, 16);
			this.rdo_Data.Name = "rdo_Data";
			this.rdo_Data.Size = new System.Drawing.Size(56, 24);
			this.rdo_Data.TabIndex = 7;
			this.rdo_Data.Text = "Data";
			this.rdo_Data.CheckedChanged += new System.EventHandler(this.rdo_Data_CheckedChanged);
			// 
			// rdo_Soft
			// 
			this.rdo_Soft.Checked = true;
			this.rdo_Soft.Location = new System.Drawing.Point(128, 16);
			this.rdo_Soft.Name = "rdo_Soft";
			this.rdo_Soft.Size = new System.Drawing.Size(96, 24);
			this.rdo_Soft.TabIndex = 5;
			this.rdo_Soft.TabStop = true;
			this.rdo_Soft.Text = "Application";
			this.rdo_Soft.CheckedChanged += new System.EventHandler(this.rdo_Soft_CheckedChanged);
			// 
			// FSoftDLfromVALTAVO
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(834, 671);
			this.Controls.Add(this.grpbx_DType);
			this.Controls.Add(this.btn_GetVerInf);
			this.Controls.Add(this.grpbx_EM);
			this.Controls.Add(this.btn_DLSlctSW);
			this.Controls.Add(this.listBox_Version2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.listBox_Version);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label2);
			this.Name = "FSoftDLfromVALTAVO";
			this.Text = "PA-5 Sign Portable Test Equipment - Sysytem Software Download from VALTAVO Screen -";
			this.VisibleChanged += new System.EventHandler(this.FSoftDLfromVALTAVO_VisibleChanged);
			this.Activated += new System.EventHandler(this.FSoftDLfromVALTAVO_Activated);
            this.grpbx_EM.ResumeLayout(false);
			this.grpbx_DType.ResumeLayout(false);
            base.ResumeLayout(false);
		}
		#endregion
			
		/// <summary>
		/// Clearing the upper list on each activation keeps versions from an earlier visit out of
		/// view.
		/// </summary>
		private void FSoftDLfromVALTAVO_Activated(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();

			//リストの初期化
			listBox_Version.Items.Clear();
		}

		private void FSoftDLfromVALTAVO_VisibleChanged(object sender, System.EventArgs e)
		{
			// タイマーの再に開
			EnableTimer();
		}

		/// <summary>
		/// IIS1 is checked at design time, so one of the branches below normally sets the unit.
		/// </summary>
		private void btn_GetVerInf_Click(object sender, System.EventArgs e)
		{
			//リストの初期化
			listBox_Version.Items.Clear();

			//取得対象名を記憶
			if(rdo_IIS1.Checked == true)
				Module.SoftDLUnit = CConstCommPID.DIR_IIS1;
			else if (rdo_IIS2.Checked == true)
				Module.SoftDLUnit = CConstCommPID.DIR_IIS2;
			else if (rdo_SDS1.Checked == true)
				Module.SoftDLUnit = CConstCommPID.DIR_SDS1;
			else if (rdo_SDS2.Checked == true)
				Module.SoftDLUnit = CConstCommPID.DIR_SDS2;
			else if (rdo_EDS.Checked == true)
				Module.SoftDLUnit = CConstCommPID.DIR_EDS;

			// Application and Boot both send command 3 and Data sends command 4. The Boot button
			// is hidden and disabled at design time.
			if(rdo_Soft.Checked == true)
			{	// アプリケーションのVersion要求
				SendSoftVerRequest();
			}
			else if (rdo_Boot.Checked == true)
			{	//ブートローダーのVersion要求			
				SendSoftVerRequest();
			}
			else if (rdo_Data.Checked == true)
			{	//データのVersion要求
				SendDataVerRequest();
			}
		}

		unsafe private void SendSoftVerRequest()
		{
			SendVersionRequest(3);
		}

		unsafe private void SendDataVerRequest()
		{
			SendVersionRequest(4);
		}

		/// <summary>
		/// Asks the unit in Module.SoftDLUnit for its versions, with the controls locked until
		/// the answer has come.
		/// </summary>
		unsafe private void SendVersionRequest(int command)
		{
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();

			request.unit = Module.SoftDLUnit;
			request.command = command;
			EnableControl(false);
			// If SendRequest returns false, no reply is coming, so the controls are unlocked at
			// once. Otherwise they stay locked until ReceiveResponse.
			if(!mParent.SendRequest(&request))
			{
				EnableControl(true);
			}
		}

		/// <summary>
		/// Lists each version record of the answer under SOFTWARE LOADED INTO THE TRAIN.
		/// </summary>
		unsafe public void ReceiveResponse(_tCOM_RESPONSE_PARAM* rsp)
		{
			// A status of 0x80 or above ends the exchange as a failure. Status 1 keeps the
			// controls locked for more records, and any other status unlocks them. For example,
			// replies with status 1, 1 and 0 add three batches and unlock on the third.
			if(rsp->status >= 0x80)
			{
				EnableControl(true);
				MessageBox.Show(this, "No answer from the unit.", "Software Download", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Rows are appended, not replaced. The list is emptied only by Get Version Info and by
			// activation.
			listBox_Version.Items.AddRange(SYSAZA_Structures.VersionRecord.Lines(rsp->data, rsp->length));
			if(rsp->status != 1)
			{
				EnableControl(true);
			}
		}

		/// <summary>
		/// The chosen unit and type: unit code in the low byte, 0 application, 1 boot, 2 data
		/// above it.
		/// </summary>
		private int SelectedFilePtn()
		{
			// For example, SDS1 with Data gives DIR_SDS1 | 0x200, while Application leaves the
			// upper bits at zero.
			int ptn = CConstCommPID.DIR_IIS1;

			if(rdo_IIS2.Checked)
				ptn = CConstCommPID.DIR_IIS2;
			else if(rdo_SDS1.Checked)
				ptn = CConstCommPID.DIR_SDS1;
			else if(rdo_SDS2.Checked)
				ptn = CConstCommPID.DIR_SDS2;
			else if(rdo_EDS.Checked)
				ptn = CConstCommPID.DIR_EDS;
			if(rdo_Boot.Checked)
				ptn |= 1 << 8;
			else if(rdo_Data.Checked)
				ptn |= 2 << 8;
			return ptn;
		}

		/// <summary>
		/// Lists the version record of the store's image for the chosen unit and type, or
		/// nothing when the store has none.
		/// </summary>
		unsafe private void RenewLocalVersion()
		{
			// Only the first VersionRecord.Size bytes of the image are read.
			string path = Module.StoreImagePath(SelectedFilePtn());
			byte[] record = new byte[SYSAZA_Structures.VersionRecord.Size];

			listBox_Version2.Items.Clear();
			if(!System.IO.File.Exists(path))
			{
				return;
			}
			using(System.IO.FileStream stream = System.IO.File.OpenRead(path))
			{
				// A file shorter than one record, or a short read, leaves the lower list empty.
				if(stream.Read(record, 0, record.Length) < record.Length)
				{
					return;
				}
			}
			// Pinning the array keeps the pointer valid while Lines reads the record.
			fixed(byte* p = record)
			{
				listBox_Version2.Items.AddRange(SYSAZA_Structures.VersionRecord.Lines(p, record.Length));
			}
		}

		/// <summary>
		/// Downloads the chosen image into the chosen unit through the progress dialog.
		/// </summary>
		private void btn_DLSlctSW_Click(object sender, System.EventArgs e)
		{
			// Only a row of the lower list counts here. The upper list's selection is not checked.
			if(listBox_Version2.SelectedIndex == -1)
			{
				MessageBox.Show(this, "Select the software to download.", "Software Download", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The pattern must be stored on the parent before StartDownload is called.
			mParent.mFilePtn = SelectedFilePtn();
			mProgress.StartDownload();
		}

		/// <summary>
		/// CheckedChanged fires for both the button that is cleared and the one that is checked, so
		/// one click on a radio button refreshes the list twice.
		/// </summary>
		private void rdo_IIS1_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		private void rdo_IIS2_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		private void rdo_SDS1_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		private void rdo_SDS2_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		private void rdo_EDS_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		/// <summary>
		/// The type buttons set the upper bits of SelectedFilePtn, so changing them also changes
		/// which stored image is read.
		/// </summary>
		private void rdo_Soft_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		private void rdo_Boot_CheckedChanged(object sender, System.EventArgs e)
		{
			// Version値の更新
			RenewLocalVersion();
		}

		private void rdo_Data_CheckedChanged(object sender, System.EventArgs e)
		{	// Version値の更新
			RenewLocalVersion();
		}
	}
}
