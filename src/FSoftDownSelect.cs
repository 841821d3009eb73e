/*
 * Shows the software download choice screen and hands control to the main window. The single
 * button runs the main window's key check. Only when that check passes does it switch the active
 * child to the download screen, with the main window's timer turned off around the switch. Showing
 * or hiding the screen sets the main window's periodic-send flag, and hiding it also ends this
 * child screen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BaseForms;
using SYSAZA_Structures; //変更点20161006
using System.Runtime.InteropServices; //変更点20161006

namespace VALTAVO
{
	public class FSoftDownSelect : FChildBaseForm
	{
		#region ﾌｨｰﾙﾄﾞ定義
		/// <summary>
		/// Main window that every handler here calls into; only the public constructor sets it, so
		/// the parameterless constructor leaves it null.
		/// </summary>
		private VALTAVOMain mParent;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Button Button_FromValtavo;
		private System.ComponentModel.Container components = null;
		#endregion

		#region 関数定義
		/*------------*
		 * 初期化処理
		 *------------*/
		public FSoftDownSelect(VALTAVOMain form)
		{
			mParent = form;
	
			InitializeComponent();
		}
		
		/*------------------*
		 * ﾃﾞﾌｫﾙﾄｺﾝｽﾄﾗｸﾀ
		 *						
		 * (使用されない事が前提)
		 *------------------*/
		private FSoftDownSelect()
		{}   		

		/// <summary>
		/// アクティブの場合、タイマー切続処理を行います。
		/// </summary>
		public void EnableTimer()
		{
            // Called on hide as well as show through VisibleChanged, but only the hidden case
            // reports to the main window.
            if(!Visible) mParent.ChildScrEND(1);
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
            this.Label4 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.Button_FromValtavo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.BackColor = System.Drawing.SystemColors.HotTrack;
            this.Label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label4.ForeColor = System.Drawing.SystemColors.Info;
            this.Label4.Location = new System.Drawing.Point(24, 24);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(412, 40);
            this.Label4.TabIndex = 57;
            this.Label4.Text = "SOFTWARE DOWNLOAD";
            // 
            // Label1
            // 
            this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label1.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.Label1.Location = new System.Drawing.Point(232, 184);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(408, 24);
            this.Label1.TabIndex = 60;
            this.Label1.Text = "Download is performed from VALTAVO.";
            // 
            // Button_FromValtavo
            // 
            this.Button_FromValtavo.BackColor = System.Drawing.SystemColors.Control;
            this.Button_FromValtavo.Cursor = System.Windows.Forms.Cursors.Default;
            this.Button_FromValtavo.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Button_FromValtavo.ForeColor = System.Drawing.Color.Black;
            this.Button_FromValtavo.Location = new System.Drawing.Point(232, 120);
            this.Button_FromValtavo.Name = "Button_FromValtavo";
            this.Button_FromValtavo.Size = new System.Drawing.Size(328, 48);
            this.Button_FromValtavo.TabIndex = 58;
            this.Button_FromValtavo.Text = "Download from VALTAVO";
            this.Button_FromValtavo.Click += new System.EventHandler(this.Button_FromValtavo_Click);
            // 
            // FSoftDownSelect
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(834, 671);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.Button_FromValtavo);
            this.Controls.Add(this.Label4);
            this.Name = "FSoftDownSelect";
            this.Text = "PA-5 Sign Portable Test Equipment - Software Download Screen -";
            this.VisibleChanged += new System.EventHandler(this.FSoftDownSelect_VisibleChanged);
            this.ResumeLayout(false);

        }
		#endregion

		#region イベントハンドラ定義
		/// <summary>
		/// [PTEよりダウンロード]ボタン押下処理を行います。
		/// </summary>
		private void Button_FromValtavo_Click(object sender, System.EventArgs e)
		{
			//#541 WIBUｷｰﾁｪｯ*********************************//
			if(mParent.CheckWibuKeyWithMessage())
			{
				//ﾀｲﾏｰ状態の取得
				mParent.EnableTimer(false);
				//ソフトダウンロード画面表示
                mParent.ActivateChild(Child.SoftDLfromVALTAVO);
                //ソフトダウンロードに使用する画面を設定
                mParent.ChangeSoftDNSelect(1);
				//タイマー状態伝達
				mParent.EnableTimer(true);
			}
		}

		private void FSoftDownSelect_VisibleChanged(object sender, System.EventArgs e)
		{
			// Set before EnableTimer runs, so the flag is true exactly while this screen is shown.
			mParent.NoPeriodicSendFlag = Visible;
			EnableTimer();
		}
		#endregion
		#endregion
	}
}
