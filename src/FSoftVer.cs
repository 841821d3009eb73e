/*
 * Shows the version list that a train unit reports and sends the request that fills it. The user
 * picks a unit and a version type. The button then clears the list, stores the unit in
 * Module.SoftVerUnit and sends command 3 for application/boot versions or command 4 for data
 * versions. The controls stay locked from the send until ReceiveResponse sees an error status or a
 * final frame, and each frame's records are appended to the list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BaseForms;
using SYSAZA_Structures;
using VALTAVO.Communication;

namespace VALTAVO
{
	public partial class FSoftVer : FChildBaseForm
	{
		#region ﾌｨｰﾙﾄﾞ定義
		private VALTAVOMain mParent;
		private string[] version;
		private ListBox.ObjectCollection mListboxItem;
		private System.Windows.Forms.GroupBox grpbx_EM;
		private System.Windows.Forms.RadioButton rdo_SDS2;
		private System.Windows.Forms.RadioButton rdo_IIS2;
		private System.Windows.Forms.RadioButton rdo_SDS1;
		private System.Windows.Forms.RadioButton rdo_EDS;
		private System.Windows.Forms.RadioButton rdo_IIS1;
		private System.Windows.Forms.GroupBox grpbx_DType;
		private System.Windows.Forms.RadioButton rdo_Data;
		private System.Windows.Forms.RadioButton rdo_Soft;
		private System.Windows.Forms.Button btn_GetVerInf;
		private ListBox.SelectedObjectCollection mListboxSelectedItem;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.ListBox listBox_Version;
		private System.ComponentModel.Container components = null;
		#endregion

		#region 関数定義
		/*------------*
		 * 初期化処理
		 *------------*/
		public FSoftVer(VALTAVOMain form)
		{
			mParent = form;
	
			InitializeComponent();
		}
		
		/*------------------*
		 * ﾃﾞﾌｫﾙﾄｺﾝｽﾄﾗｸﾀ
		 *						
		 * (使用されない事が前提)
		 *------------------*/
		private FSoftVer()
		{}

		//------------------------------------------------------
		/// <summary>
		/// ソフトのバージョン情報を全選択
		/// <para>
		/// (処理詳細)
		///  ・ソフトのバージョン情報を全選択する。
		/// </para>
		/// </summary>
		public void SelectAll()
		{
			//最新の一覧のデータを取得
			mListboxItem = listBox_Version.Items;
            
			// SetSelected on the last item plus a Shift+Home keystroke extends the MultiExtended
			// selection back to the first item. The keystroke goes to the focused control, hence
			// Focus first, and SendKeys.Send queues it rather than waiting. On an empty list the
			// index is -1, which SetSelected rejects with an exception; ExistItem tells the caller
			// beforehand.
			listBox_Version.BeginUpdate();
			listBox_Version.Focus();
			//全選択
			listBox_Version.SetSelected(listBox_Version.Items.Count-1 ,true); 	//一つ選べばすべて選択する
			System.Windows.Forms.SendKeys.Send("+{HOME}");
			listBox_Version.EndUpdate();
		}
		
		/// <summary>
		/// アクティブの場合、タイマー切続処理を行います。
		/// </summary>
		public void EnableTimer()
		{
            if (this.Visible == false) mParent.ChildScrEND(1);
		}

		/// <summary>
		/// ボタンの入力制御を行います。
		/// </summary>
		/// <param name="Flg">bool型:true-enable、false-disable</param>
		public void EnableControl(bool Flg)
		{
            // SendVersionRequest locks these while a request is out, and ReceiveResponse or a
            // failed send unlocks them, so unit, type and the button can't change mid-request.
            btn_GetVerInf.Enabled = Flg;
			grpbx_EM.Enabled = Flg;
			grpbx_DType.Enabled = Flg;
			listBox_Version.Enabled = Flg;
		}
		
		//------------------------------------------------------
		/// <summary>
		/// [ｿﾌﾄのﾊﾞｰｼﾞｮﾝ情報]情報ﾘｽﾄの有無
		/// <para>
		/// (処理詳細)
		///  ・[ｿﾌﾄのﾊﾞｰｼﾞｮﾝ情報]情報ﾘｽﾄの有無を伝達する。
		/// </para>
		/// </summary>
		public bool ExistItem
		{
			get
			{
				//最新の一覧のデータを取得
				mListboxItem = listBox_Version.Items;

                // True once ReceiveResponse has added at least one record; VisibleChanged and the
                // button empty the list again.
                return listBox_Version.Items.Count > 0;
			}
		}

		//------------------------------------------------------
		/// <summary>
		/// ソフト情報の選択状態
		/// <para>
		/// (処理詳細)
		///  ・ソフト情報の選択状態を伝達する。
		/// </para>
		/// </summary>
		public bool SelectedItem
		{
			get
			{
				// ListBox.NoMatches is -1, the SelectedIndex when nothing is selected, so any
				// selected item gives true.
				return ((listBox_Version.SelectedIndex == ListBox.NoMatches) ? false: true);
			}
		}

		
		/*------------*
		 * 廃棄処理
		 *------------*/
		protected override void Dispose( bool disposing )
		{
            if(disposing)
            {
                if (components != null) components.Dispose();
            }
			base.Dispose( disposing );
		}

		#region ｺﾝﾎﾟｰﾈﾝﾄ ﾃﾞｻﾞｲﾅ ｺｰﾄﾞ
		/// <summary>
		/// ﾃﾞｻﾞｲﾅ ｻﾎﾟｰﾄに必要なﾒｿｯﾄﾞです。このﾒｿｯﾄﾞの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.Label1 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.listBox_Version = new System.Windows.Forms.ListBox();
            this.grpbx_EM = new System.Windows.Forms.GroupBox();
            this.rdo_SDS2 = new System.Windows.Forms.RadioButton();
            this.rdo_IIS2 = new System.Windows.Forms.RadioButton();
            this.rdo_SDS1 = new System.Windows.Forms.RadioButton();
            this.rdo_EDS = new System.Windows.Forms.RadioButton();
            this.rdo_IIS1 = new System.Windows.Forms.RadioButton();
            this.grpbx_DType = new System.Windows.Forms.GroupBox();
            this.rdo_Data = new System.Windows.Forms.RadioButton();
            this.rdo_Soft = new System.Windows.Forms.RadioButton();
            this.btn_GetVerInf = new System.Windows.Forms.Button();
            this.grpbx_EM.SuspendLayout();
            this.grpbx_DType.SuspendLayout();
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
            this.Label1.Size = new System.Drawing.Size(514, 40);
            this.Label1.TabIndex = 52;
            this.Label1.Text = "SYSTEM SOFTWARE VERSION";
            this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Label3
            // 
            this.Label3.BackColor = System.Drawing.SystemColors.HotTrack;
            this.Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label3.ForeColor = System.Drawing.SystemColors.Info;
            this.Label3.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.Label3.Location = new System.Drawing.Point(24, 184);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(728, 24);
            this.Label3.TabIndex = 51;
            this.Label3.Text = "SOFTWARE LOADED INTO THE TRAIN";
            this.Label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Label2
            // 
            this.Label2.BackColor = System.Drawing.SystemColors.HotTrack;
            this.Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label2.ForeColor = System.Drawing.SystemColors.Info;
            this.Label2.Location = new System.Drawing.Point(24, 208);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(728, 24);
            this.Label2.TabIndex = 50;
            this.Label2.Text = "PART.NO   VERSION   NOTES";
            this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listBox_Version
            // 
            this.listBox_Version.BackColor = System.Drawing.SystemColors.Info;
            this.listBox_Version.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBox_Version.ItemHeight = 14;
            this.listBox_Version.Location = new System.Drawing.Point(24, 232);
            this.listBox_Version.Name = "listBox_Version";
            this.listBox_Version.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBox_Version.Size = new System.Drawing.Size(728, 144);
            this.listBox_Version.TabIndex = 8;
            // 
            // grpbx_EM
            // 
            this.grpbx_EM.Controls.Add(this.rdo_SDS2);
            this.grpbx_EM.Controls.Add(this.rdo_IIS2);
            this.grpbx_EM.Controls.Add(this.rdo_SDS1);
            this.grpbx_EM.Controls.Add(this.rdo_EDS);
            this.grpbx_EM.Controls.Add(this.rdo_IIS1);
            this.grpbx_EM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpbx_EM.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grpbx_EM.Location = new System.Drawing.Point(104, 72);
            this.grpbx_EM.Name = "grpbx_EM";
            this.grpbx_EM.Size = new System.Drawing.Size(568, 48);
            this.grpbx_EM.TabIndex = 62;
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
            // grpbx_DType
            // 
            this.grpbx_DType.Controls.Add(this.rdo_Data);
            this.grpbx_DType.Controls.Add(this.rdo_Soft);
            this.grpbx_DType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpbx_DType.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grpbx_DType.Location = new System.Drawing.Point(104, 128);
            this.grpbx_DType.Name = "grpbx_DType";
            this.grpbx_DType.Size = new System.Drawing.Size(568, 48);
            this.grpbx_DType.TabIndex = 63;
            this.grpbx_DType.TabStop = false;
            this.grpbx_DType.Text = "Version Information Type";
            // 
            // rdo_Data
            // 
            this.rdo_Data.Location = new System.Drawing.Point(384, 16);
            this.rdo_Data.Name = "rdo_Data";
            this.rdo_Data.Size = new System.Drawing.Size(56, 24);
            this.rdo_Data.TabIndex = 6;
            this.rdo_Data.Text = "Data";
            // 
            // rdo_Soft
            // 
            this.rdo_Soft.Checked = true;
            this.rdo_Soft.Location = new System.Drawing.Point(128, 16);
            this.rdo_Soft.Name = "rdo_Soft";
            this.rdo_Soft.Size = new System.Drawing.Size(160, 24);
            this.rdo_Soft.TabIndex = 5;
            this.rdo_Soft.TabStop = true;
            this.rdo_Soft.Text = "Application / Boot";
            // 
            // btn_GetVerInf
            // 
            this.btn_GetVerInf.BackColor = System.Drawing.SystemColors.Control;
            this.btn_GetVerInf.Location = new System.Drawing.Point(616, 192);
            this.btn_GetVerInf.Name = "btn_GetVerInf";
            this.btn_GetVerInf.Size = new System.Drawing.Size(112, 32);
            this.btn_GetVerInf.TabIndex = 7;
            this.btn_GetVerInf.Text = "Get Version Info.";
            this.btn_GetVerInf.Click += new System.EventHandler(this.btn_GetVerInf_Click);
            // 
            // FSoftVer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(834, 671);
            this.Controls.Add(this.btn_GetVerInf);
            this.Controls.Add(this.grpbx_DType);
            this.Controls.Add(this.grpbx_EM);
            this.Controls.Add(this.listBox_Version);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.Label2);
            this.Name = "FSoftVer";
            this.Text = "PA-5 Sign Portable Test Equipment - Sysytem Software Version Screen -";
            this.VisibleChanged += new System.EventHandler(this.FSoftVer_VisibleChanged);
            this.grpbx_EM.ResumeLayout(false);
            this.grpbx_DType.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region イベントハンドラ定義
		/// <summary>
		/// ウィンドウの表示状態変化時処理を行います。
		/// </summary>
		private void FSoftVer_VisibleChanged(object sender, System.EventArgs e)
		{			

			// Clears on both show and hide, so versions from an earlier visit never reappear.
			listBox_Version.Items.Clear();
            EnableTimer();
		}


		//******手続名	:btn_GetVerInf_Click*************************
		//
		//	機能概要	:バージョン情報取得処理
		//
		//	引数		:入力
		//				(なし)
		//				:返却
		//				(なし)
		//
		//	補足事項	:なし
		//
		//**************************************************************
		private void btn_GetVerInf_Click(object sender, System.EventArgs e)
		{
			bool IsSelectedRadioButton = true;

			//表示対象一覧のクリア
			listBox_Version.Items.Clear();

			//装置種別の設定
			//装置種別：IIS1の場合
			if( rdo_IIS1.Checked == IsSelectedRadioButton )
			{
				// If none is checked, Module.SoftVerUnit keeps the previous unit. IIS1 is checked
				// by default.
				Module.SoftVerUnit=CConstCommPID.DIR_IIS1;
			}
			//装置種別：IIS2
			else if( rdo_IIS2.Checked == IsSelectedRadioButton )
			{
				Module.SoftVerUnit=CConstCommPID.DIR_IIS2;
			}
			//装置種別：SDS1
			else if( rdo_SDS1.Checked == IsSelectedRadioButton )
			{
				Module.SoftVerUnit=CConstCommPID.DIR_SDS1;
			}
			//装置種別：SDS2
			else if( rdo_SDS2.Checked == IsSelectedRadioButton )
			{
				Module.SoftVerUnit=CConstCommPID.DIR_SDS2;
			}
			//装置種別：EDS
			else if( rdo_EDS.Checked == IsSelectedRadioButton )
			{
				Module.SoftVerUnit=CConstCommPID.DIR_EDS;
			}


			//バージョン情報タイプの設定
			//バージョン情報タイプ：ソフトバージョン
			if( rdo_Soft.Checked == IsSelectedRadioButton )
			{
				//IICチャンネル3からバージョンデータを要求
				//※とりあえず装置情報取得機能の「項目番号の取得」相当
				SendSoftVerRequest();
			}
			//バージョン情報タイプ：データバージョン
			else if( rdo_Data.Checked == IsSelectedRadioButton )
			{
				//IICチャンネル3からデータベースバージョンを要求
				//※とりあえず装置情報取得機能の「項目番号の取得」相当
				SendDataVerRequest();
			}
		}

		/// <summary>
		/// Asks the unit in Module.SoftVerUnit for its software versions, with the controls locked
		/// until the answer has come.
		/// </summary>
		private void SendSoftVerRequest()
		{
			SendVersionRequest(3);
		}

		/// <summary>
		/// Same as SendSoftVerRequest but with command 4 for data versions.
		/// </summary>
		private void SendDataVerRequest()
		{
			SendVersionRequest(4);
		}

		unsafe private void SendVersionRequest(int command)
		{
			// The request lives on the stack and is passed by address, so that address is valid
			// only during the SendRequest call.
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();

			request.unit = Module.SoftVerUnit;
			request.command = command;
			EnableControl(false);
			// Only ReceiveResponse unlocks the controls otherwise, so a false return from
			// SendRequest unlocks them here.
			if(!mParent.SendRequest(&request))
			{
				EnableControl(true);
			}
		}

		/// <summary>
		/// Lists each version record of the answer; the last frame, or no answer, unlocks the
		/// controls.
		/// </summary>
		unsafe public void ReceiveResponse(_tCOM_RESPONSE_PARAM* rsp)
		{
			// A status of 0x80 or above counts as no answer; lines added by earlier frames stay in
			// the list.
			if(rsp->status >= 0x80)
			{
				EnableControl(true);
				MessageBox.Show(this, "No answer from the unit.", "System SW Version", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			listBox_Version.Items.AddRange(VersionRecord.Lines(rsp->data, rsp->length));
			// Status 1 keeps the controls locked for a further frame, and any other status below
			// 0x80 ends the request. For example, statuses 1, 1, 0 give three batches of lines,
			// with the controls unlocked after the third.
			if(rsp->status != 1)
			{
				EnableControl(true);
			}
		}
			#endregion
	}
	#endregion
}
