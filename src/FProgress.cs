/*
 * Runs a modal dialog that downloads an image to a unit in three request phases and shows byte
 * progress. StartDownload sets init and shows the dialog. Its first activation reads the work
 * image, sends the phase 1 request and starts timer1. ReceiveResponse lowers
 * parent.mDownloadingFlag when a phase is answered, and on each tick with that flag down
 * timer1_Tick sends the next phase chosen by Module.bFstSTSflg (1 sends phase 2, 2 sends phase 3).
 * Final answers, errors and aborts close the dialog through exitDownloadProgress, and
 * demandRestart resets the shared flags so a later download starts from state 0.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALTAVO
{
	public partial class FProgress : System.Windows.Forms.Form
	{
		private VALTAVOMain			parent;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label lblValue1;
		private System.Windows.Forms.Label lblValue2;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Label lblUnit1;
		private System.Windows.Forms.Label lblUnit2;
		private System.Windows.Forms.Button btnAbort;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Byte count last reported by the unit in a command 15 answer; it is compared with
		/// bytesMax to end phase 2.
		/// </summary>
		private uint bytes = 0;
		private uint bytesMax = 0;
		/// <summary>
		/// Value of bytes at the moment Abort was clicked, so the command 18 message reports where
		/// the user stopped rather than any later count.
		/// </summary>
		private uint abortPoint = 0;
		private bool CRC_Flag = false;
		private uint crc = 0;
		private uint crcMax = 0;
		/// <summary>
		/// Set only by StartDownload, so that only the first Activated of a shown dialog begins a
		/// download.
		/// </summary>
		private bool init = false;
		/// <summary>
		/// Holds the pattern (element 0) and the image bytes (element 1) from SetDownloadData; the
		/// send methods cast them back, so SetDownloadData must run before any of them.
		/// </summary>
		private Object [] pramObj = null;
		public FProgress(VALTAVOMain form)
		{
			// 親
			parent = form;
			// 
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		private FProgress():
									base() { }
		/// <summary>
		/// Only OK and Abort set DialogResult, which closes the modal dialog; any other value just
		/// shows the message and resets the flags.
		/// </summary>
		private void exitDownloadProgress(DialogResult Dresult,string msg,string title,MessageBoxIcon icon) {
			// 強制終了するときは
			if(DialogResult.OK == Dresult) {
				DialogResult = DialogResult.OK;
			}
			// ユーザがボタンを押して終りのとき
			else if(DialogResult.Abort == Dresult){
				DialogResult = DialogResult.Abort;
			}
			MessageBox.Show(this,msg,
				title,MessageBoxButtons.OK,icon);
			// 続けて、再接続編をあらたにやるか？
			demandRestart();
		}
		/// <summary>
		/// Shows the dialog, which starts the download of parent.mFilePtn when it is activated,
		/// and makes ready for the next download once it has closed.
		/// </summary>
		public DialogResult StartDownload() {
			DialogResult result;
			// Must be set before ShowDialog, because the Activated handler that starts the
			// download checks it.
			init = true;
			result = ShowDialog();
			// Runs however the dialog closed, so the shared flags and timer are reset even when no
			// answer came.
			demandRestart();
			return result;
		}
		/// <summary>
		/// Stops the phases and lets the main window poll the units again.
		/// </summary>
		private void demandRestart() {
			timer1.Enabled = false;
			init = false;
			// Back to 0 so the next Activated passes its state-0 check and sends phase 1 again.
			Module.bFstSTSflg = 0;
			parent.mDownloadingFlag = false;
			parent.mCnctSendingFlag = false;
		}
		/// <summary>
		/// Reads the work copy of the image that Module.CopyImageToWorkFile made: its size, CRC-16
		/// and version record go into the start request.
		/// </summary>
		unsafe private void SetDownloadData(int ptn) {
			byte[] image = System.IO.File.ReadAllBytes(new string(Module.GetString((ATL.CSimpleStringT*)((byte*)VALTAVOMain.pApp + 64))));
			bytes = 0;
			bytesMax = (uint)image.Length;
			fixed(byte* p = image) {
				// CRC-16 over the whole image, starting from 0; phases 1 and 3 rely on this same
				// value.
				crc = Module.ComputeCrc16(p, bytesMax, 0);
			}
			pramObj = new Object[] { ptn, image };
			progressBar1.Maximum = image.Length;
			lblMessage.Text = "Downloading to " + VALTAVO.Communication.CConstCommPID.UnitName(ptn & 255);
			lblUnit1.Text = "bytes";
			lblUnit2.Text = "bytes";
			ShowBytes();
		}
		private void ShowBytes() {
			// Clamped because the unit may report more bytes than the image holds, and
			// ProgressBar.Value beyond Maximum (image.Length) throws.
			progressBar1.Value = (int)Math.Min(bytes, bytesMax);
			lblValue1.Text = bytes.ToString();
			lblValue2.Text = "of " + bytesMax.ToString();
		}
		/// <summary>
		/// Phase 1: type (1), size (4), CRC-16 (2) and version record (36) of the image.
		/// </summary>
		unsafe private bool SendSoftDownValtavoRequest() {
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();
			int ptn = (int)pramObj[0];
			byte[] image = (byte[])pramObj[1];
			// The low byte of ptn picks the unit and the next byte becomes data[0]; for ptn 0x0203
			// the unit is 3 and the type byte is 2.
			request.unit = ptn & 255;
			request.command = 14;
			request.length = 7 + SYSAZA_Structures.VersionRecord.Size;
			request.data[0] = (byte)(ptn >> 8);
			Module.PutInt32(request.data + 1, image.Length);
			// CRC high byte first: a CRC of 0x1A2B gives data[5] = 0x1A and data[6] = 0x2B.
			request.data[5] = (byte)(crc >> 8);
			request.data[6] = (byte)crc;
			// The version record is taken from the leading bytes of the image itself; a shorter
			// image copies only its own length.
			System.Runtime.InteropServices.Marshal.Copy(image, 0, (IntPtr)(request.data + 7), Math.Min(image.Length, SYSAZA_Structures.VersionRecord.Size));
			return parent.SendRequest(&request);
		}
		/// <summary>
		/// Phase 2: the communication's download sequence sends the work file frame by frame.
		/// </summary>
		private bool SendSoftDownValtavoRequest2() {
			return SendDownloadRequest(15);
		}
		/// <summary>
		/// Phase 3: the end, on which the unit checks the CRC.
		/// </summary>
		private bool SendSoftDownValtavoRequest3() {
			return SendDownloadRequest(16);
		}
		unsafe private bool SendDownloadRequest(int command) {
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();
			request.unit = (int)pramObj[0] & 255;
			request.command = command;
			return parent.SendRequest(&request);
		}
		/// <summary>
		/// Each answer of the unit lets the next phase go (mDownloadingFlag down) or ends the
		/// download with a message.
		/// </summary>
		unsafe public void ReceiveResponse(_tCOM_RESPONSE_PARAM* rsp) {
			// Any status of 0x80 or above ends the download, whatever command is answered.
			if(rsp->status >= 0x80) {
				exitDownloadProgress(DialogResult.Abort, "No answer from the unit.", "Download", MessageBoxIcon.Error);
				return;
			}
			switch(rsp->command) {
				case 14:
					// Abort becomes usable only once the unit has accepted the start request.
					btnAbort.Enabled = true;
					parent.mDownloadingFlag = false;
					break;
				case 15:
					bytes = (uint)Module.GetInt32(rsp->data);
					ShowBytes();
					// Intermediate progress answers leave the flag up, so timer1_Tick keeps
					// waiting; phase 3 goes out only after the full size is reported.
					if(bytes >= bytesMax) {
						parent.mDownloadingFlag = false;
					}
					break;
				case 16:
					// A zero first data byte means the unit's CRC check matched; any other value
					// is treated as a failure.
					if(rsp->data[0] == 0) {
						exitDownloadProgress(DialogResult.OK, "Download completed: the unit's CRC check passed.", "Download", MessageBoxIcon.Information);
					}
					else {
						exitDownloadProgress(DialogResult.Abort, "CRC error: the unit did not take the software.", "Download", MessageBoxIcon.Error);
					}
					break;
				case 17:
					exitDownloadProgress(DialogResult.Abort, "The unit reported an error during the download.", "Download", MessageBoxIcon.Error);
					break;
				case 18:
					exitDownloadProgress(DialogResult.Abort, "Download aborted at " + abortPoint.ToString() + " bytes.", "Download", MessageBoxIcon.Warning);
					break;
			}
		}
		private void btnAbort_Click(object sender, System.EventArgs e) {
			// Disabled so repeated clicks send no duplicate abort requests while waiting for the
			// command 18 answer.
			btnAbort.Enabled = false;
			abortPoint = bytes;
			parent.SendAbortRequest();
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lblValue1 = new System.Windows.Forms.Label();
			this.lblValue2 = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnAbort = new System.Windows.Forms.Button();
			this.lblUnit1 = new System.Windows.Forms.Label();
			this.lblUnit2 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(24, 16);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(248, 16);
			this.progressBar1.Step = 1;
			this.progressBar1.TabIndex = 0;
			// 
			// lblValue1
			// 
			this.lblValue1.Location = new System.Drawing.Point(24, 40);
			this.lblValue1.Name = "lblValue1";
			this.lblValue1.Size = new System.Drawing.Size(200, 16);
			this.lblValue1.TabIndex = 1;
			this.lblValue1.Text = "label1";
			this.lblValue1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblValue2
			// 
			this.lblValue2.Location = new System.Drawing.Point(24, 56);
			this.lblValue2.Name = "lblValue2";
			this.lblValue2.Size = new System.Drawing.Size(200, 16);
			this.lblValue2.TabIndex = 2;
			this.lblValue2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(24, 80);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(248, 16);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "label3";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnAbort
			// 
			this.btnAbort.Location = new System.Drawing.Point(104, 104);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.Size = new System.Drawing.Size(96, 24);
			this.btnAbort.TabIndex = 4;
			this.btnAbort.Text = "Abort";
			this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
			// 
			// lblUnit1
			// 
			this.lblUnit1.Location = new System.Drawing.Point(232, 40);
			this.lblUnit1.Name = "lblUnit1";
			this.lblUnit1.Size = new System.Drawing.Size(40, 16);
			this.lblUnit1.TabIndex = 5;
			this.lblUnit1.Text = "label4";
			this.lblUnit1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblUnit2
			// 
			this.lblUnit2.Location = new System.Drawing.Point(232, 56);
			this.lblUnit2.Name = "lblUnit2";
			this.lblUnit2.Size = new System.Drawing.Size(40, 16);
			this.lblUnit2.TabIndex = 6;
			this.lblUnit2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// FProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(298, 142);
			this.ControlBox = false;
			this.Controls.Add(this.lblUnit2);
			this.Controls.Add(this.lblUnit1);
			this.Controls.Add(this.btnAbort);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblValue2);
			this.Controls.Add(this.lblValue1);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "FProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Download";
			this.Activated += new System.EventHandler(this.FProgress_Activated);
			this.ResumeLayout(false);

		}
		#endregion


		private void FProgress_Activated(object sender, System.EventArgs e)
		{
			// アクティブになったときにDownLoad開始  
			parent.mCnctSendingFlag = true;
			// Later activations skip this block and only re-enable the timer.
			if ( init) {
				// Activated again later (the user switching back) must not start it over.
				init = false;
				bool sendResult = false;
				btnAbort.Enabled = false;
				// A zero return means the work copy failed, so no request is sent and the dialog
				// closes with Abort.
				if(Module.CopyImageToWorkFile(parent.mFilePtn) != 0) {
					SetDownloadData(parent.mFilePtn);
					// A nonzero state means a download is still marked running, and a new one is
					// refused.
					if(Module.bFstSTSflg == 0) {	// ﾀﾞｳﾝﾛｰﾄﾞ開始?
						System.Diagnostics.Trace.WriteLine(this, "SendSoftDownValtavoRequest - IN");
						// フェーズ１:ダウンロード開始 応答依存無 mDownloadingFlagを立てる
						parent.mDownloadingFlag = true;
						if(SendSoftDownValtavoRequest()) {
							sendResult = true;
						}
						System.Diagnostics.Trace.WriteLine(this, "SendSoftDownValtavoRequest - OUT");
						// ダウンロード中
						Module.bFstSTSflg = 1;
						// On a failed send the code falls through and closes the dialog.
						if(sendResult) {
							// フェーズ２に向かう
							timer1.Enabled = true;		// タイマ起動
							return;
						}
					}
				}
				// 他の原因によるkill
				Module.Sleep(100);
				// Sleep lets pending work settle before the dialog is closed with Abort.
				this.DialogResult = DialogResult.Abort;
				// 使用者自身で画面から抹殺
				this.Hide();
				return;
			}
			// ﾀｲﾏ起動
			timer1.Enabled = true;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// mDownloadingFlagが降りるまで、定期的にdownload書を出力させる。
			if ( parent.mDownloadingFlag != true) {
				// Stopped while a request is sent so no tick runs in between; each phase branch
				// restarts it.
				timer1.Enabled = false;
				bool sendResult = false;
				if(Module.bFstSTSflg == 1) {
					System.Diagnostics.Trace.WriteLine(this, "SendSoftDownValtavoRequest2 - IN");
					// フェーズ２:ダウンロード中 応答依存無 mDownloadingFlagを立てる
					parent.mDownloadingFlag = true;
					if(SendSoftDownValtavoRequest2()) {
						sendResult = true;
					}
					System.Diagnostics.Trace.WriteLine(this, "SendSoftDownValtavoRequest2 - OUT");
					// 異常終了
					Module.bFstSTSflg = 2;
					timer1.Enabled = true;		// タイマ起動
				}
				else if(Module.bFstSTSflg ==2) {
					System.Diagnostics.Trace.WriteLine(this, "SendSoftDownValtavoRequest3 - IN");
					// フェーズ３:ダウンロード異常終了 応答依存無 mDownloadingFlagを立てる
					parent.mDownloadingFlag = true;
					if(SendSoftDownValtavoRequest3()) {
						sendResult = true;
					}
					System.Diagnostics.Trace.WriteLine(this, "SendSoftDownValtavoRequest3 - OUT");
					// State 9 matches neither branch: if the flag is lowered again without a final
					// answer, sendResult stays false and the dialog closes with Abort.
					Module.bFstSTSflg = 9;
					timer1.Enabled = true;		// タイマ起動
					init = false;
				}
				// Also true when the state is neither 1 nor 2, so such a tick closes the dialog.
				if(!sendResult) {
					// 他の原因によるkill
					Module.Sleep(100);
					this.DialogResult = DialogResult.Abort;
					// 使用者自身で画面から抹殺
					this.Hide();
					// タイマ停止
					timer1.Enabled = false;
				}
			}
		}

	}
}
