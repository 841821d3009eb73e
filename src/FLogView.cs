/*
 * Shows log lines in a multi-select list box, either downloaded from a unit chosen by radio button
 * or read back from a saved text file, in a mode fixed at construction by the LogType. A download
 * builds a request, hands it to the parent form and then blocks on a modal animation dialog. While
 * that dialog is open, ReceiveResponse takes each reply frame, feeds records into the LogData, and
 * ends the dialog by setting its DialogResult. After that the collected lines fill the list and
 * SAVE can be used. Closing only hides the form, so one instance and its LogData are reused.
 */
using System;

namespace VALTAVO
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using VALTAVO.Logs;
    using VALTAVO.Communication;
 
    public partial class FLogView : global::BaseForms.FChildBaseForm
	{
		private System.Windows.Forms.ListBox ListBox1;
		private System.Windows.Forms.Label lblMain;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.Button cmdSave;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button cmdOpen;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox grpbx_EM;
        private System.Windows.Forms.RadioButton rdo_EDS;
        private System.Windows.Forms.RadioButton rdo_IIS1;
        private System.Windows.Forms.RadioButton rdo_IIS2;
        private System.Windows.Forms.RadioButton rdo_SDS1;
        private System.Windows.Forms.RadioButton rdo_SDS2;
        private System.Windows.Forms.Panel Pnl_Abort;
        private System.Windows.Forms.Label label1;
		/// <summary>
		/// Parent form that sends requests and aborts, and receives status codes and the hide
		/// notice.
		/// </summary>
		private VALTAVOMain mParent;
		/// <summary>
		/// Animation dialog shown modally during a download; a new one replaces the old one for
		/// each request, and the response handlers close it by setting its DialogResult.
		/// </summary>
		private FAnimation mAnimation;
		private bool mInitialDownloadFlag;
		private bool mInitialExecDLFlag;
		private bool mAborted;
		private string mSaveDialogCaption;
		/// <summary>
		/// Holds the records between a download and a save; EnableControls(bool) reads its LogCount
		/// to decide SAVE.
		/// </summary>
		private LogData mLogData;
		private LogType mLogType;
		/// <summary>
		/// Reference to the list's items, refreshed by ExistItem and SelectAll.
		/// </summary>
		private ListBox.ObjectCollection mListboxItem;
		private ListBox.SelectedObjectCollection mListboxSelectedItem;

        private System.ComponentModel.Container components = null;

		/// <summary>
		/// HistoricalData and SelfTestDownload hide OPEN and start with SAVE off until a download
		/// lists something; ViewData hides EXECUTE, SAVE and the unit group, leaving only OPEN for
		/// saved files.
		/// </summary>
		public FLogView(VALTAVOMain form, LogType logType)
		{
			InitializeComponent();
			this.mParent = form;
			this.mLogType = logType;
			this.mInitialDownloadFlag = false;
			this.mInitialExecDLFlag = false;
			this.mAborted = false;
			switch (logType)
			{
				case LogType.HistoricalData:
					this.lblMain.Text = "HISTORICAL DATA";
					this.Text = "PA-5 Sign Portable Test Equipment - Historical Data Screen -";
					this.mLogData = new HistoricalLogData();
					this.cmdOpen.Enabled = false;
					this.cmdOpen.Visible = false;
					this.cmdSave.Enabled = false;
					this.mSaveDialogCaption = "Save Historical Data As";
					this.mInitialDownloadFlag = true;
					break;

				case LogType.SelfTestDownload:
					this.lblMain.Text = "SELF TEST EXECUTE";
					this.Text = "PA-5 Sign Portable Test Equipment - Self Test Execute Screen -";
					this.mLogData = new SelfTestLogData(LogType.SelfTestDownload);
					this.cmdOpen.Enabled = false;
					this.cmdOpen.Visible = false;
					this.cmdSave.Enabled = false;
					this.mSaveDialogCaption = "Save Self Test Result As";
					this.mInitialExecDLFlag = true;
					break;

				case LogType.ViewData:
					this.lblMain.Text = "VIEW FILE";
					this.Text = "PA-5 Sign Portable Test Equipment - View File Screen -";
					this.mLogData = new HistoricalLogData();
					this.cmdRefresh.Enabled = false;
					this.cmdRefresh.Visible = false;
					this.cmdSave.Enabled = false;
                    this.cmdSave.Visible = false;
                    this.grpbx_EM.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Runs no InitializeComponent, so every control field stays null.
		/// </summary>
		private FLogView()
		{
		}

		public bool SaveEnabled
		{
            get 
            {
				return this.cmdSave.Enabled;
			}
            private set
            {
            }
		}

		public bool ExistItem
		{
            get
			{
                this.mListboxItem = this.ListBox1.Items;
				return this.mListboxItem.Count > 0;
			}
		}

        public bool SelectedItem
		{
            get
			{
				// SelectedIndex is -1 when nothing is selected.
				if (this.ListBox1.SelectedIndex != -1)
				{
                    return true;
				}
                return false;
			}
		}

        public void InitEnable()
        {
            this.grpbx_EM.Enabled = true;
            this.cmdRefresh.Enabled = true;
        }

        /// <summary>
        /// After the base handling, self-test mode turns EXECUTE back on whatever the connect value
        /// is.
        /// </summary>
        public override void EnableControls(int connect) 
		{
            base.EnableControls(connect);
            if (this.mLogType == LogType.SelfTestDownload)
            {
                this.cmdRefresh.Enabled = true;
            }
		}
		
		/// <summary>
		/// SAVE follows the flag only when records exist, e.g. flag true with LogCount 0 leaves
		/// SAVE off; the unit group stays off in ViewData regardless of the flag.
		/// </summary>
		public override void EnableControls(bool flag) 
		{
			this.cmdRefresh.Enabled = flag;
            if (this.mLogData.LogCount > 0)
			{
				this.cmdSave.Enabled = flag;
			}
			else
			{
				this.cmdSave.Enabled = false;
			}

            if (this.mLogType == LogType.ViewData)
            {
                this.grpbx_EM.Enabled = false;
            }
            else
            {
                this.grpbx_EM.Enabled = flag;
            }
		}

		/// <summary>
		/// Frames go to the handler for the current mode; in ViewData they are not handled.
		/// </summary>
		public unsafe void ReceiveResponse(_tCOM_RESPONSE_PARAM* response)
		{
			switch (this.mLogType)
			{
				case LogType.HistoricalData:
					this.ReceiveHistResponse(response);
					break;

				case LogType.SelfTestDownload:
					this.ReceiveSelfTestResponse(response);
					break;
			}
		}

        /// <summary>
        /// Controls go off and the logs and list are cleared before sending, so frames arriving
        /// during the dialog build on an empty LogData. The animation is created before the send so
        /// the handlers have a dialog to close.
        /// </summary>
        private unsafe void SendRequest(_tCOM_REQUEST_PARAM* request)
		{
			this.EnableControls(false);
			this.mLogData.ClearLogs();
			this.ListBox1.Items.Clear();
			this.mParent.RefreshLogStatus(255);
			this.mAborted = false;
            this.mAnimation?.Dispose();
            this.mAnimation = new FAnimation(AnimationPattern.Download);
            // When the parent does not send, no dialog opens and the controls come back on.
            if (!this.mParent.SendRequest(request))
			{
				this.EnableControls(true);
			}
			else
			{
				// Blocks until a response handler sets DialogResult or the user ends the dialog
				// with Abort.
				if (this.mAnimation.ShowDialog() == DialogResult.Abort)
				{
					this.mAborted = true;
					this.Pnl_Abort.Visible = true;
					this.mParent.SendAbortRequest();
					this.mParent.mCnctSendingFlag = false;
					this.Pnl_Abort.Visible = false;
					this.EnableControls(true);
				}
				else
				{
					// Any result other than Abort, including the Cancel set when there is no
					// answer, lists whatever records the LogData holds.
					Cursor.Current = Cursors.WaitCursor;
					this.ListBox1.Items.AddRange(this.mLogData.GetLogs());
					Cursor.Current = Cursors.Default;
                    this.InitEnable();
					// Status 0 goes to the parent only when at least one line was listed.
					if (this.ListBox1.Items.Count > 0)
					{
						this.mParent.RefreshLogStatus(0);
						this.cmdSave.Enabled = true;
					}
					else
					{
						this.cmdSave.Enabled = false;
					}
				}
			}
		}

		public void SaveLog()
		{
			// The LogData proposes the file name; status 1 goes to the parent only after OK and
			// the save.
			this.saveFileDialog1.FileName = this.mLogData.GetSaveFileName();
			if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				this.mLogData.SaveLogs(this.saveFileDialog1.FileName);
				this.mParent.RefreshLogStatus(1);
			}
		}

		public void SelectAll()
		{
            this.mListboxItem = this.ListBox1.Items;
			this.ListBox1.BeginUpdate();
			// Focus has to be on the list so the keystroke reaches it: selecting the last line and
			// sending Shift+Home extends the selection up to the first line.
			this.ListBox1.Focus();
			this.ListBox1.SetSelected(this.ListBox1.Items.Count - 1, true);
			SendKeys.Send("+{HOME}");
			this.ListBox1.EndUpdate();
		}

		public void EnableTimer()
		{
            // Runs on every visibility change, but only the change to hidden notifies the parent.
            if (!base.Visible)
            {
                this.mParent.ChildScrEND(1);
            }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close keeps this instance and its data for the next showing; the
			// parent's saved-status indicator receives 255.
			base.Hide();
			e.Cancel = true;
			mParent.IndicateSavedStatus(255);
		}


		/// <summary>
		/// SAVE and OPEN share the same position; the constructor leaves only one of them visible
		/// in each mode.
		/// </summary>
		private void InitializeComponent()
		{
            this.cmdRefresh = new System.Windows.Forms.Button();
            this.Label2 = new System.Windows.Forms.Label();
            this.lblMain = new System.Windows.Forms.Label();
            this.ListBox1 = new System.Windows.Forms.ListBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.cmdOpen = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.cmdSave = new System.Windows.Forms.Button();
            this.grpbx_EM = new System.Windows.Forms.GroupBox();
            this.rdo_SDS2 = new System.Windows.Forms.RadioButton();
            this.rdo_IIS2 = new System.Windows.Forms.RadioButton();
            this.rdo_SDS1 = new System.Windows.Forms.RadioButton();
            this.rdo_EDS = new System.Windows.Forms.RadioButton();
            this.rdo_IIS1 = new System.Windows.Forms.RadioButton();
            this.Pnl_Abort = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.grpbx_EM.SuspendLayout();
            this.Pnl_Abort.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.BackColor = System.Drawing.SystemColors.Control;
            this.cmdRefresh.Location = new System.Drawing.Point(592, 80);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(96, 36);
            this.cmdRefresh.TabIndex = 72;
            this.cmdRefresh.Text = "EXECUTE";
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // Label2
            // 
            this.Label2.BackColor = System.Drawing.SystemColors.HotTrack;
            this.Label2.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)), true);
            this.Label2.ForeColor = System.Drawing.SystemColors.Info;
            this.Label2.Location = new System.Drawing.Point(24, 128);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(784, 24);
            this.Label2.TabIndex = 70;
            this.Label2.Text = " No.    Date        Time      Equipment   Condition    Description";
            this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMain
            // 
            this.lblMain.AutoSize = true;
            this.lblMain.BackColor = System.Drawing.SystemColors.HotTrack;
            this.lblMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMain.ForeColor = System.Drawing.SystemColors.Info;
            this.lblMain.Location = new System.Drawing.Point(24, 24);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new System.Drawing.Size(83, 40);
            this.lblMain.TabIndex = 69;
            this.lblMain.Text = "LOG";
            // 
            // ListBox1
            // 
            this.ListBox1.BackColor = System.Drawing.SystemColors.Info;
            this.ListBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ListBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ListBox1.HorizontalScrollbar = true;
            this.ListBox1.ItemHeight = 14;
            this.ListBox1.Location = new System.Drawing.Point(24, 152);
            this.ListBox1.Name = "ListBox1";
            this.ListBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ListBox1.Size = new System.Drawing.Size(784, 424);
            this.ListBox1.TabIndex = 68;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "txt";
            this.saveFileDialog1.Filter = "Log Files(*.TXT)|*.TXT||";
            this.saveFileDialog1.InitialDirectory = "C:\\PA5VALTAVO\\Data\\Sign";
            // 
            // cmdOpen
            // 
            this.cmdOpen.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOpen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOpen.Location = new System.Drawing.Point(712, 80);
            this.cmdOpen.Name = "cmdOpen";
            this.cmdOpen.Size = new System.Drawing.Size(96, 36);
            this.cmdOpen.TabIndex = 75;
            this.cmdOpen.Text = "OPEN";
            this.cmdOpen.Click += new System.EventHandler(this.cmdOpen_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Log Files(*.TXT)|*.TXT||";
            this.openFileDialog1.InitialDirectory = "C:\\PA5VALTAVO\\Data\\Sign";
            this.openFileDialog1.Title = "Open File";
            // 
            // cmdSave
            // 
            this.cmdSave.BackColor = System.Drawing.SystemColors.Control;
            this.cmdSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmdSave.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdSave.Location = new System.Drawing.Point(712, 80);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(96, 36);
            this.cmdSave.TabIndex = 71;
            this.cmdSave.Text = "SAVE";
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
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
            this.grpbx_EM.Location = new System.Drawing.Point(152, 72);
            this.grpbx_EM.Name = "grpbx_EM";
            this.grpbx_EM.Size = new System.Drawing.Size(424, 48);
            this.grpbx_EM.TabIndex = 76;
            this.grpbx_EM.TabStop = false;
            this.grpbx_EM.Text = "Connect Equipment";
            // 
            // rdo_SDS2
            // 
            this.rdo_SDS2.Location = new System.Drawing.Point(272, 16);
            this.rdo_SDS2.Name = "rdo_SDS2";
            this.rdo_SDS2.Size = new System.Drawing.Size(56, 24);
            this.rdo_SDS2.TabIndex = 4;
            this.rdo_SDS2.Text = "SDS2";
            // 
            // rdo_IIS2
            // 
            this.rdo_IIS2.Location = new System.Drawing.Point(96, 16);
            this.rdo_IIS2.Name = "rdo_IIS2";
            this.rdo_IIS2.Size = new System.Drawing.Size(56, 24);
            this.rdo_IIS2.TabIndex = 3;
            this.rdo_IIS2.Text = "IIS2";
            // 
            // rdo_SDS1
            // 
            this.rdo_SDS1.Location = new System.Drawing.Point(184, 16);
            this.rdo_SDS1.Name = "rdo_SDS1";
            this.rdo_SDS1.Size = new System.Drawing.Size(56, 24);
            this.rdo_SDS1.TabIndex = 2;
            this.rdo_SDS1.Text = "SDS1";
            // 
            // rdo_EDS
            // 
            this.rdo_EDS.Location = new System.Drawing.Point(360, 16);
            this.rdo_EDS.Name = "rdo_EDS";
            this.rdo_EDS.Size = new System.Drawing.Size(56, 24);
            this.rdo_EDS.TabIndex = 1;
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
            // Pnl_Abort
            // 
            this.Pnl_Abort.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Pnl_Abort.Controls.Add(this.label1);
            this.Pnl_Abort.Location = new System.Drawing.Point(184, 208);
            this.Pnl_Abort.Name = "Pnl_Abort";
            this.Pnl_Abort.Size = new System.Drawing.Size(512, 96);
            this.Pnl_Abort.TabIndex = 77;
            this.Pnl_Abort.Visible = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(472, 48);
            this.label1.TabIndex = 0;
            this.label1.Text = "Under processing of Abort.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FLogView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(834, 671);
            this.Controls.Add(this.Pnl_Abort);
            this.Controls.Add(this.grpbx_EM);
            this.Controls.Add(this.cmdOpen);
            this.Controls.Add(this.cmdRefresh);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.lblMain);
            this.Controls.Add(this.ListBox1);
            this.Name = "FLogView";
            this.Text = "FLogView";
            this.VisibleChanged += new System.EventHandler(this.FLogView_VisibleChanged);
            this.Activated += new System.EventHandler(this.FLogView_Activated);
            this.grpbx_EM.ResumeLayout(false);
            this.Pnl_Abort.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Asks the chosen unit for its historical log or self-test result.
		/// </summary>
		private unsafe void SendDownRequest()
		{
			// The request lives on this stack frame, and its address stays valid because
			// SendRequest runs the whole download, modal dialog included, before returning.
			_tCOM_REQUEST_PARAM request = new _tCOM_REQUEST_PARAM();

			// IIS1 is the default, matching its design-time Checked state; otherwise the first
			// checked button in this chain picks the unit. Historical mode sends command 5, the
			// other modes 6.
			request.unit = CConstCommPID.DIR_IIS1;
			if (this.rdo_IIS2.Checked)
				request.unit = CConstCommPID.DIR_IIS2;
			else if (this.rdo_SDS1.Checked)
				request.unit = CConstCommPID.DIR_SDS1;
			else if (this.rdo_SDS2.Checked)
				request.unit = CConstCommPID.DIR_SDS2;
			else if (this.rdo_EDS.Checked)
				request.unit = CConstCommPID.DIR_EDS;
			request.command = (this.mLogType == LogType.HistoricalData) ? 5 : 6;
			this.SendRequest(&request);
		}

		/// <summary>
		/// Frames with status 1 hold records; the last one holds the index of the download,
		/// which is written to the .IDX work file and read back for the date and time. The
		/// animation then closes with OK; with no answer it closes with Cancel.
		/// </summary>
		private unsafe void ReceiveHistResponse(_tCOM_RESPONSE_PARAM* response)
		{
			// A status of 0x80 or above means no reply; Cancel ends the dialog, and the caller
			// still lists any records already received.
			if (response->status >= 0x80)
			{
				this.mAnimation.DialogResult = DialogResult.Cancel;
				MessageBox.Show(this, "No answer from the unit.", this.lblMain.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Record frames are added to the LogData and leave the dialog open for more.
			if (response->status == 1)
			{
				this.mLogData.SetLogs(response, response->length);
				return;
			}
			// Any other status below 0x80 is the closing index frame: its length bytes are copied
			// from unmanaged memory into a work file whose path comes from the parent application
			// object, overwriting that file on each download, then read back into the LogData.
			string idxFile = new string(Module.GetString((ATL.CSimpleStringT*)((byte*)VALTAVOMain.pApp + 68)));
			byte[] index = new byte[response->length];
			System.Runtime.InteropServices.Marshal.Copy((IntPtr)response->data, index, 0, index.Length);
			System.IO.File.WriteAllBytes(idxFile, index);
			this.mLogData.Read_Idx(idxFile);
			// This closes the modal animation, returning SendRequest to its listing step.
			this.mAnimation.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// A self-test result comes in the same frames as a historical log.
		/// </summary>
		private unsafe void ReceiveSelfTestResponse(_tCOM_RESPONSE_PARAM* response)
		{
			this.ReceiveHistResponse(response);
		}

		private void cmdOpen_Click(object sender, System.EventArgs e)
		{
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				this.OpenLog(this.openFileDialog1.FileName);
			}
		}

		/// <summary>
		/// Lists a saved log file; a file that is not one gives a message.
		/// </summary>
		public void OpenLog(string fileName)
		{
			string[] lines;

			// Any exception from reading the file is shown, and the list keeps its previous lines;
			// on success the list is replaced.
			try
			{
				lines = this.mLogData.GetLogs(fileName, 0);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "View File", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.ListBox1.Items.Clear();
			this.ListBox1.Items.AddRange(lines);
		}

		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			this.SendDownRequest();
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			this.SaveLog();
		}

		private void FLogView_Activated(object sender, System.EventArgs e)
		{
			// Runs each time the form is activated, in every mode; in ViewData the button is
			// hidden anyway.
			this.cmdRefresh.Enabled = true;
		}

		private void FLogView_VisibleChanged(object sender, System.EventArgs e)
		{
			this.EnableTimer();
		}
	}
}
