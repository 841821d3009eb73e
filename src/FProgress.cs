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
		private uint bytes = 0;
		private uint bytesMax = 0;
		private uint abortPoint = 0;
		private bool CRC_Flag = false;
		private uint crc = 0;
		private uint crcMax = 0;
		private bool init = false;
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
		/// DialogResult changes only for OK or Abort.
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
			if ( init) {
				bool sendResult = false;
				btnAbort.Enabled = false;
				// A zero result skips every phase and aborts at once.
				if(Module.pz(parent.mFilePtn) != 0) {
					SetDownloadData(parent.mFilePtn);
					if(Module.bFstSTSflg == 0) {	// ﾀﾞｳﾝﾛｰﾄﾞ開始?
						System.Diagnostics.Trace.WriteLine((object)this, "SendSoftDownValtavoRequest - IN");
						// フェーズ１:ダウンロード開始 応答依存無 mDownloadingFlagを立てる
						parent.mDownloadingFlag = true;
						if(SendSoftDownValtavoRequest()) {
							sendResult = true;
						}
						System.Diagnostics.Trace.WriteLine((object)this, "SendSoftDownValtavoRequest - OUT");
						// ダウンロード中
						Module.bFstSTSflg = 1;
						if(sendResult) {
							// フェーズ２に向かう
							timer1.Enabled = true;		// タイマ起動
							return;
						}
					}
				}
				// 他の原因によるkill
				Module.Sleep(100);
				// On a modal dialog, setting DialogResult also closes it.
				this.DialogResult = DialogResult.Abort;
				// 使用者自身で画面から抹殺
				this.Hide();
			}
			// ﾀｲﾏ起動
			timer1.Enabled = true;
		}

		/// <summary>
		/// Acts only once parent.mDownloadingFlag is down. Each phase raises it before sending, so
		/// the next request waits until the previous one has completed.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// mDownloadingFlagが降りるまで、定期的にdownload書を出力させる。
			if ( parent.mDownloadingFlag != true) {
				// Stopped during the send so that ticks cannot overlap while a request is going
				// out.
				timer1.Enabled = false;
				bool sendResult = false;
				if(Module.bFstSTSflg == 1) {
					System.Diagnostics.Trace.WriteLine((object)this, "SendSoftDownValtavoRequest2 - IN");
					// フェーズ２:ダウンロード中 応答依存無 mDownloadingFlagを立てる
					parent.mDownloadingFlag = true;
					if(SendSoftDownValtavoRequest2()) {
						sendResult = true;
					}
					System.Diagnostics.Trace.WriteLine((object)this, "SendSoftDownValtavoRequest2 - OUT");
					// 異常終了
					Module.bFstSTSflg = 2;
					timer1.Enabled = true;		// タイマ起動
				}
				else if(Module.bFstSTSflg ==2) {
					System.Diagnostics.Trace.WriteLine((object)this, "SendSoftDownValtavoRequest3 - IN");
					// フェーズ３:ダウンロード異常終了 応答依存無 mDownloadingFlagを立てる
					parent.mDownloadingFlag = true;
					if(SendSoftDownValtavoRequest3()) {
						sendResult = true;
					}
					System.Diagnostics.Trace.WriteLine((object)this, "SendSoftDownValtavoRequest3 - OUT");
					// Any later tick that finds the flag down matches no phase and leaves
					// sendResult false, so the dialog then closes with Abort.
					Module.bFstSTSflg = 9;
					timer1.Enabled = true;		// タイマ起動
					// Keeps a later Activated event from starting the download over.
					init = false;
				}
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
