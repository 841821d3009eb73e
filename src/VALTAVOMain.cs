/*
 * Runs the main window of a test tool that hosts sixteen child screens, routes answers from a
 * native communication manager to the screen that owns each command, and polls the units on a 500
 * ms timer. The constructor builds the native objects and all screens. Load then lays out the
 * screens and caches their bounds, which ActivateChild and the ShowMenu item reuse. SendRequest,
 * ReceiveResponse2 and the timer share mCnctSendingFlag, so that only one request is outstanding
 * at a time. MdiChildActivate keeps mActiveChild current. The menu handlers and the forwarding
 * methods use it to address the main menu screen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ATL;
using System.IO;
using System.Threading;
using System.Reflection;
using VALTAVO.Communication;
using BaseForms;


namespace VALTAVO
{
	public partial class VALTAVOMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu MainMenu;
		public System.Windows.Forms.Timer Timer500;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem mnuMainte;
		private System.Windows.Forms.MenuItem mnuAdmin;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuShowMenu;
		private System.Windows.Forms.MenuItem smnuSaveLog;
		private System.Windows.Forms.MenuItem smnuExit;
		private System.Windows.Forms.MenuItem smnuCopy;
		private System.Windows.Forms.MenuItem smnuPaste;
		private System.Windows.Forms.MenuItem smnuSelectAll;
		private System.Windows.Forms.MenuItem smnuSWVer;
		private System.Windows.Forms.MenuItem smnuTest;
		private System.Windows.Forms.MenuItem smnuMonitoring;
		private System.Windows.Forms.MenuItem smnuOtherMainte;
		private System.Windows.Forms.MenuItem smnuSoftDown;
		private System.Windows.Forms.MenuItem smnuOtherAdmin;
		private System.Windows.Forms.MenuItem smnuContents;
		private System.Windows.Forms.MenuItem smnuAbout;
		private System.Windows.Forms.MenuItem mnuBar1;
		private System.Windows.Forms.MenuItem mnuBar2;
		private System.Windows.Forms.MenuItem mnuBar3;
		private System.Windows.Forms.StatusBar statusBar1;
		public System.Diagnostics.Process mHelpProcess = null;

		// Global pointer to CPTEApp
		unsafe static public CPTEApp *pApp;

		/// <summary>
		/// Set by SendRequest and cleared when a send fails or a final answer to a command below 14
		/// arrives; while it is set, Timer500_Tick sends nothing.
		/// </summary>
		public bool mCnctSendingFlag = false;
		public bool mDownloadingFlag = false;
		public bool mCommErrFlag = false;
		public int mFilePtn;

		private unsafe VALTAVO.Communication.CZComManage	*pComManage;
		
		private FMainMenu				mMainMenu;
		private FMonitoring				mMonitoring;
		private FOtherMainte			mOtherMainte;
		private FSoftVer				mSoftVer;
		private FOtherAdmin				mOtherAdmin;
		private FLogView				mHist;
		private FLogView				mViewFile;
		private FLogSelect				mLogSelect;
		private FSTestSelect			mSTestSelect;
		private FLogView				mSTestDL;
		private FSoftDLfromVALTAVO			mSoftDLfromVALTAVO;
		private FAddToSW				mAddToSW;
		private FVisualTest				mVisualTest;
		private FPatternTest			mPatternTest;
		private FSoftDownSelect			mSoftDownSelect;
		private FCRC					mCRC;
		private Child					mActiveChild;
		/// <summary>
		/// Index i holds the screen for (Child)i, with index 0 the main menu; ActivateChild indexes
		/// by Child and MdiChildActivate casts the index back.
		/// </summary>
		private FChildBaseForm[]	mChildren;
		private int						mConnectPtn = CConstCommPID.DIR_ABORT;
		
		private bool					mNoPeriodicSendFlag = false;
		public CommonDelegate			dlgtReceiveResponse = null;
		/// <summary>
		/// Written just before ReceiveResponse2 runs and read by it on the UI thread; it only
		/// points into the caller's response.
		/// </summary>
		unsafe private _tCOM_RESPONSE_PARAM	*mRsp;
		/// <summary>
		/// Signalled in OnClosing; it releases a receive thread blocked in ReceiveResponse2 and
		/// makes later answers be dropped.
		/// </summary>
		private ManualResetEvent		mClosing = new ManualResetEvent(false);

		int		mMenuHeight;
		int		mMenuWidth;
		int		mChildHeight;
		int		mChildWidth;
		int		mChildTop;
		int		mChildLeft;
		/// <summary>
		/// mConnectCnt is the step in the polling cycle; mMonitoringCnt flips once per cycle while
		/// monitoring is shown, choosing connect or IO status requests.
		/// </summary>
		int		mConnectCnt = 0;
		int		mMonitoringCnt = 0;
		bool	mWibuPresence;

		public int ConnectPtn{ get{ return mConnectPtn; } set{ mConnectPtn = value; } }
		public bool NoPeriodicSendFlag{ get{ return mNoPeriodicSendFlag; }  set{ mNoPeriodicSendFlag = value; } }
		public bool WibuPresence{ get{ return mWibuPresence; } set{ mWibuPresence = value; } }

		/// <summary>
		/// Windows Forms needs a single-threaded apartment thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new VALTAVOMain());
		}

		unsafe public VALTAVOMain()
		{
			InitializeComponent();

			// The native app object lives from here until OnClosing destroys and frees it.
			pApp = Module.ConstructApp((CPTEApp*)Module.@new(72));
			// The delegate is the path by which answers reach this form: ReceiveResponse stores
			// the pointer and dispatches it.
			pComManage = Module.ConstructComManage(new ResponseDelegate(ReceiveResponse));

			mMainMenu = new FMainMenu(this);
			mMonitoring = new FMonitoring(this);
			mOtherMainte = new FOtherMainte(this);
			mSoftVer = new FSoftVer(this);
			mOtherAdmin = new FOtherAdmin(this);
			mHist = new FLogView(this, LogType.HistoricalData);
			mViewFile = new FLogView(this, LogType.ViewData);
			mLogSelect = new FLogSelect(this);
			mSTestSelect = new FSTestSelect(this);
			mSTestDL = new FLogView(this, LogType.SelfTestDownload);
			mSoftDLfromVALTAVO = new FSoftDLfromVALTAVO(this);
			mAddToSW = new FAddToSW(this);
			mVisualTest = new FVisualTest(this);
			mPatternTest = new FPatternTest(this);
			mSoftDownSelect = new FSoftDownSelect(this);
			mCRC = new FCRC(this);
			// Changing this order changes which screen each Child value reaches.
			mChildren = new FChildBaseForm[] { mMainMenu, mMonitoring, mOtherMainte, mSoftVer, mOtherAdmin,
				mHist, mViewFile, mLogSelect, mSTestSelect, mSTestDL, mSoftDLfromVALTAVO, mAddToSW,
				mVisualTest, mPatternTest, mSoftDownSelect, mCRC };

			// ReceiveResponse2 uses this delegate to queue itself on the UI thread.
			dlgtReceiveResponse = new CommonDelegate(ReceiveResponse2);
		}

		/// <summary>
		/// Passes the request to the units; false when it could not be sent.
		/// </summary>
		unsafe public bool SendRequest (_tCOM_REQUEST_PARAM *request)
		{
			// Set before the call so the timer cannot start another request meanwhile; on success
			// it stays set until a final answer arrives.
			mCnctSendingFlag = true;
			if(Module.SendRequest(pComManage, request))
			{
				return true;
			}
			mCnctSendingFlag = false;
			return false;
		}

		/// <summary>
		/// Runs on the UI thread (the receive thread waits, so mRsp stays valid) and hands mRsp to
		/// the screen of its command. A final answer, other than one of the download, ends the
		/// sending. Once the window closes, the receive thread waits no more and answers are dropped.
		/// </summary>
		unsafe public void ReceiveResponse2 ()
		{
			if(InvokeRequired)
			{
				// The calling thread blocks until the queued run finishes or the form starts
				// closing, so it never waits forever after close.
				WaitHandle.WaitAny(new WaitHandle[] { BeginInvoke(dlgtReceiveResponse).AsyncWaitHandle, mClosing });
				return;
			}
			// A run queued before closing can still execute; this zero-wait check drops it once
			// OnClosing has signalled.
			if(mClosing.WaitOne(0))
			{
				return;
			}

			// Example: status 1 on command 2 leaves the flag set, since more answers follow; any
			// other status on command 2 clears it. Commands of 14 and above never clear it here.
			if(mRsp->status != 1 && mRsp->command < 14)
			{
				mCnctSendingFlag = false;
			}

			switch(mRsp->command)
			{
				case 1:
					mMainMenu.ReceiveResponse(mRsp);
					break;
				case 2:
					mMonitoring.ReceiveResponse(mRsp);
					break;
				case 3:
				case 4:
					// mActiveChild, kept by MdiChildActivate, decides which of the two screens
					// gets commands 3 and 4.
					if(mActiveChild == Child.SoftDLfromVALTAVO)
						mSoftDLfromVALTAVO.ReceiveResponse(mRsp);
					else
						mSoftVer.ReceiveResponse(mRsp);
					break;
				case 5:
					mHist.ReceiveResponse(mRsp);
					break;
				case 6:
					mSTestDL.ReceiveResponse(mRsp);
					break;
				case 7:
					mPatternTest.ReceiveResponse(mRsp);
					break;
				// Every other command, including 0 and those above 7, goes to the download
				// screen's second handler.
				default:
					mSoftDLfromVALTAVO.ReceiveResponse2(mRsp);
					break;
			}
		}

		/// <summary>
		/// Opens the help file beside the program with the desktop's opener, unless the viewer
		/// opened before is still there.
		/// </summary>
		public void showHelpFile ()
		{
			// A viewer that was closed is replaced; mHelpProcess keeps only the latest one.
			if(mHelpProcess != null && !mHelpProcess.HasExited)
			{
				return;
			}
			mHelpProcess = System.Diagnostics.Process.Start("xdg-open", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VALTAVOHelp.txt") + "\"");
		}

		/// <summary>
		/// Completes an asynchronous delegate call; the state object must be that CommonDelegate,
		/// or the cast fails.
		/// </summary>
		public static void CommonCallback ( IAsyncResult ar )
		{
			CommonDelegate caller = (CommonDelegate)ar.AsyncState;
			caller.EndInvoke(ar);
		}

		public void ActivateChild (Child childwin)
		{
			int		i;
			bool	flag;

			// Only the download screen is checked; a false result leaves the current screen
			// unchanged.
			if(childwin == Child.SoftDown)
			{
				flag = CheckWibuKeyWithMessage ();

				if(flag == false)
				{
					return;
				}
			}

			// Any target other than the main menu hides the other screens at indices 1 to 15. The
			// main menu stays visible beside it.
			if(childwin != Child.MainMenu){
				Cursor.Current = Cursors.WaitCursor;

				for(i = 1; i < 16; ++i)
				{
					if((int)childwin != i)
						mChildren[i].Visible = false;
				}
				
				// Uses the bounds cached in VALTAVOMain_Load. The main menu keeps its own bounds,
				// which mnuShowMenu_Click restores.
				mChildren[(int)childwin].Top = mChildTop;
				mChildren[(int)childwin].Left = mChildLeft;
				mChildren[(int)childwin].Height = mChildHeight;
				mChildren[(int)childwin].Width = mChildWidth;
			}

			// These steps run for every target, main menu included, and end by refreshing the menu
			// screen's log status for it.
			mChildren[(int)(childwin)].EnableControls(true);
			mChildren[(int)(childwin)].Show();
			mChildren[(int)(childwin)].Activate();
			mMainMenu.RefreshLogStatus(childwin);

			GC.Collect();

			return;
		}

		/// <summary>
		/// Forwards to the main menu with the screen active now, as the Change methods below do.
		/// </summary>
		public void RefreshLogStatus (int state)
		{
			mMainMenu.RefreshLogStatus(mActiveChild, state);
			return;
		}

		public void ChangeOtherFunctions (int state)
		{
			mMainMenu.ChangeOtherFunctions(mActiveChild);
			return;
		}

		public void ChangeOtherAdmin (int state)
		{
			mMainMenu.ChangeOtherAdmin(mActiveChild);
			return;
		}

		public void ChangeLogSelect (int state)
		{
			mMainMenu.ChangeLogSelect(mActiveChild);
			return;
		}

		public void ChangeTestSelect (int state)
		{
			mMainMenu.ChangeTestSelect(mActiveChild);
			return;
		}

		public void ChangeSoftDNSelect (int state)
		{
			mMainMenu.ChangeSoftDNSelect(mActiveChild);
			return;
		}

		public void ChangeSWVer (int state)
		{
			mMainMenu.ChangeSWVer(mActiveChild);
			return;
		}

		public void ChangeLog (int state)
		{
			mMainMenu.ChangeLog(mActiveChild);
			return;
		}

		public void ChangeTest (int state)
		{
			mMainMenu.ChangeTest(mActiveChild);
			return;
		}

		public void ChangeMonitoring (int state)
		{
			mMainMenu.ChangeMonitoring(mActiveChild);
			return;
		}

		public void ChangeOtherMainte (int state)
		{
			mMainMenu.ChangeOtherMainte(mActiveChild);
			return;
		}

		public void ChangeSoftDown (int state)
		{
			mMainMenu.ChangeSoftDown(mActiveChild);
			return;
		}

		public void ChangeAdminMainte (int state)
		{
			mMainMenu.ChangeAdminMainte(mActiveChild);
			return;
		}

		public void ChangeAddToSW (int state)
		{
			mMainMenu.ChangeAddToSW(mActiveChild);
			return;
		}

		public void ChildScrEND (int state)
		{
			mMainMenu.ChildScrEND(mActiveChild);
			return;
		}

		public void IndicateSavedStatus (int state)
		{
			this.mMainMenu.SetSavedStatus(state);
		}

		/// <summary>
		/// Load calls this after disabling the menus; it turns all six top menus on again.
		/// </summary>
		public void ConnectEquip ()
		{
			EnableMenu(true);
			statusBar1.Text = "Selected Functions";
			
			return;
		}

		/// <summary>
		/// The sending flag is left as it is, so it clears only when a final answer arrives.
		/// </summary>
		unsafe public void SendAbortRequest ()
		{
			Module.SendAbort(pComManage);
			return;
		}

		unsafe public void ReceiveResponse (_tCOM_RESPONSE_PARAM *rsp)
		{
			// Returns only after ReceiveResponse2 has dispatched the answer or the form has begun
			// closing.
			mRsp = rsp;
			ReceiveResponse2();
		}

		unsafe public bool CheckWibuKey ()
		{
			bool					flag;
			HWKBENTRY__				*hWkb;


			// A null handle means no key. An opened handle is closed at once, since only presence
			// matters.
			hWkb = Module.WkbOpen2((HWKBSYSTEM__*)1, 0x106, null, 0x912, 9786709, null);

			if(hWkb == null)
			{
				flag = false;
			}
			else
			{
				flag = true;
				Module.WkbClose2(hWkb);
			}

			// The main menu screen must already exist; the constructor creates it before Load
			// calls this.
			mMainMenu.SetWibuPresence(flag);

			return(flag);
		}

		unsafe public bool CheckWibuKeyWithMessage ()
		{
			// Returns true, so ActivateChild goes on to the download screen.
			return(true);
		}

		/// <summary>
		/// Covers the six top-level menus; each Popup handler sets the enabled state of its submenu
		/// items.
		/// </summary>
		public void EnableMenu ( bool flag )
		{
			mnuFile.Enabled = flag;
			mnuEdit.Enabled = flag;
			mnuMainte.Enabled = flag;
			mnuAdmin.Enabled = flag;
			mnuHelp.Enabled = flag;
			mnuShowMenu.Enabled = flag;

			return;
		}

		public void EnableTimer ( bool flag )
		{
			this.Timer500.Enabled = flag;

			return;
		}

		public void Exit ()
		{
			// Close is queued with BeginInvoke rather than called, so OnClosing runs on the UI
			// thread after the current handler returns.
			CommonDelegate dlg = new CommonDelegate(base.Close);
			base.BeginInvoke(dlg);

			return;
		}

		public bool GetMainteVisible()
		{
			return(this.mOtherMainte.Visible);
		}


		#region Windows フォーム デザイナで生成されたコード 
		private System.ComponentModel.IContainer components;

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

		/// <summary>
		/// Builds the six top menus with their Popup and Click handlers, starts Timer500 enabled at
		/// 500 ms, and fixes the window at 1024 by 768 as an MDI container.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.MainMenu = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.smnuSaveLog = new System.Windows.Forms.MenuItem();
			this.mnuBar1 = new System.Windows.Forms.MenuItem();
			this.smnuExit = new System.Windows.Forms.MenuItem();
			this.mnuEdit = new System.Windows.Forms.MenuItem();
			this.smnuCopy = new System.Windows.Forms.MenuItem();
			this.smnuPaste = new System.Windows.Forms.MenuItem();
			this.mnuBar2 = new System.Windows.Forms.MenuItem();
			this.smnuSelectAll = new System.Windows.Forms.MenuItem();
			this.mnuMainte = new System.Windows.Forms.MenuItem();
			this.smnuSWVer = new System.Windows.Forms.MenuItem();
			this.smnuTest = new System.Windows.Forms.MenuItem();
			this.smnuMonitoring = new System.Windows.Forms.MenuItem();
			this.smnuOtherMainte = new System.Windows.Forms.MenuItem();
			this.mnuAdmin = new System.Windows.Forms.MenuItem();
			this.smnuSoftDown = new System.Windows.Forms.MenuItem();
			this.smnuOtherAdmin = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.smnuContents = new System.Windows.Forms.MenuItem();
			this.mnuBar3 = new System.Windows.Forms.MenuItem();
			this.smnuAbout = new System.Windows.Forms.MenuItem();
			this.mnuShowMenu = new System.Windows.Forms.MenuItem();
			this.Timer500 = new System.Windows.Forms.Timer(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.SuspendLayout();
			// 
			// MainMenu
			// 
			this.MainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.mnuFile,
																					 this.mnuEdit,
																					 this.mnuMainte,
																					 this.mnuAdmin,
																					 this.mnuHelp,
																					 this.mnuShowMenu});
			// 
			// mnuFile
			// 
			this.mnuFile.Index = 0;
			this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.smnuSaveLog,
																					this.mnuBar1,
																					this.smnuExit});
			this.mnuFile.Text = "&File";
			this.mnuFile.Popup += new System.EventHandler(this.mnuFile_Popup);
			// 
			// smnuSaveLog
			// 
			this.smnuSaveLog.Index = 0;
			this.smnuSaveLog.Text = "Save Log";
			this.smnuSaveLog.Click += new System.EventHandler(this.smnuSaveLog_Click);
			// 
			// mnuBar1
			// 
			this.mnuBar1.Index = 1;
			this.mnuBar1.Text = "-";
			// 
			// smnuExit
			// 
			this.smnuExit.Index = 2;
			this.smnuExit.Text = "Exit";
			this.smnuExit.Click += new System.EventHandler(this.smnuExit_Click);
			// 
			// mnuEdit
			// 
			this.mnuEdit.Index = 1;
			this.mnuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.smnuCopy,
																					this.smnuPaste,
																					this.mnuBar2,
																					this.smnuSelectAll});
			this.mnuEdit.Text = "&Edit";
			this.mnuEdit.Popup += new System.EventHandler(this.mnuEdit_Popup);
			// 
			// smnuCopy
			// 
			this.smnuCopy.Index = 0;
			this.smnuCopy.Text = "Copy";
			this.smnuCopy.Click += new System.EventHandler(this.smnuCopy_Click);
			// 
			// smnuPaste
			// 
			this.smnuPaste.Index = 1;
			this.smnuPaste.Text = "Paste";
			this.smnuPaste.Click += new System.EventHandler(this.smnuPaste_Click);
			// 
			// mnuBar2
			// 
			this.mnuBar2.Index = 2;
			this.mnuBar2.Text = "-";
			// 
			// smnuSelectAll
			// 
			this.smnuSelectAll.Index = 3;
			this.smnuSelectAll.Text = "Select All";
			this.smnuSelectAll.Click += new System.EventHandler(this.smnuSelectAll_Click);
			// 
			// mnuMainte
			// 
			this.mnuMainte.Index = 2;
			this.mnuMainte.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.smnuSWVer,
																					   this.smnuTest,
																					   this.smnuMonitoring,
																					   this.smnuOtherMainte});
			this.mnuMainte.Text = "&Maintenance";
			this.mnuMainte.Popup += new System.EventHandler(this.mnuMainte_Popup);
			// 
			// smnuSWVer
			// 
			this.smnuSWVer.Index = 0;
			this.smnuSWVer.Text = "System SW Version";
			this.smnuSWVer.Click += new System.EventHandler(this.smnuSWVer_Click);
			// 
			// smnuTest
			// 
			this.smnuTest.Index = 1;
			this.smnuTest.Text = "Test";
			this.smnuTest.Click += new System.EventHandler(this.smnuTest_Click);
			// 
			// smnuMonitoring
			// 
			this.smnuMonitoring.Index = 2;
			this.smnuMonitoring.Text = "Unit-ID";
			this.smnuMonitoring.Click += new System.EventHandler(this.smnuMonitoring_Click);
			// 
			// smnuOtherMainte
			// 
			this.smnuOtherMainte.Index = 3;
			this.smnuOtherMainte.Text = "Other functions";
			this.smnuOtherMainte.Click += new System.EventHandler(this.smnuOtherMainte_Click);
			// 
			// mnuAdmin
			// 
			this.mnuAdmin.Index = 3;
			this.mnuAdmin.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.smnuSoftDown,
																					 this.smnuOtherAdmin});
			this.mnuAdmin.Text = "&Administration";
			this.mnuAdmin.Popup += new System.EventHandler(this.mnuAdmin_Popup);
			// 
			// smnuSoftDown
			// 
			this.smnuSoftDown.Index = 0;
			this.smnuSoftDown.Text = "Software Download";
			this.smnuSoftDown.Click += new System.EventHandler(this.smnuSoftDown_Click);
			// 
			// smnuOtherAdmin
			// 
			this.smnuOtherAdmin.Index = 1;
			this.smnuOtherAdmin.Text = "Other functions";
			this.smnuOtherAdmin.Click += new System.EventHandler(this.smnuOtherAdmin_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 4;
			this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.smnuContents,
																					this.mnuBar3,
																					this.smnuAbout});
			this.mnuHelp.Text = "&Help";
			this.mnuHelp.Popup += new System.EventHandler(this.mnuHelp_Popup);
			// 
			// smnuContents
			// 
			this.smnuContents.Index = 0;
			this.smnuContents.Text = "Contents";
			this.smnuContents.Click += new System.EventHandler(this.smnuContents_Click);
			// 
			// mnuBar3
			// 
			this.mnuBar3.Index = 1;
			this.mnuBar3.Text = "-";
			// 
			// smnuAbout
			// 
			this.smnuAbout.Index = 2;
			this.smnuAbout.Text = "About";
			this.smnuAbout.Click += new System.EventHandler(this.smnuAbout_Click);
			// 
			// mnuShowMenu
			// 
			this.mnuShowMenu.Index = 5;
			this.mnuShowMenu.Text = "ShowMenu";
			this.mnuShowMenu.Click += new System.EventHandler(this.mnuShowMenu_Click);
			// 
			// Timer500
			// 
			this.Timer500.Enabled = true;
			this.Timer500.Interval = 500;
			this.Timer500.Tick += new System.EventHandler(this.Timer500_Tick);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 712);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(1016, 22);
			this.statusBar1.TabIndex = 1;
			this.statusBar1.Text = "Not connected";
			// 
			// VALTAVOMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(1016, 734);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.statusBar1});
			this.IsMdiContainer = true;
			this.MaximumSize = new System.Drawing.Size(1024, 768);
			this.Menu = this.MainMenu;
			this.MinimumSize = new System.Drawing.Size(1024, 768);
			this.Name = "VALTAVOMain";
			this.Text = "PA-5 Sign Portable Test Equipment Version 0.5";
			this.MdiChildActivate += new System.EventHandler(this.VALTAVOMain_MdiChildActivate);
			this.Load += new System.EventHandler(this.VALTAVOMain_Load);
			this.ResumeLayout(false);

		}
		#endregion


		unsafe protected override void OnClosing (System.ComponentModel.CancelEventArgs e)
		{
			// Signalled before anything is freed, so no answer is dispatched into screens or
			// native objects being torn down.
			mClosing.Set();
			for(int i = 0; i < 16; ++i)
				mChildren[i].Close();

			try
			{
				// Two paths are read from inside the native app object and deleted; any failure,
				// such as a missing file, is ignored so shutdown goes on.
				System.IO.File.Delete(new string(Module.GetString((ATL.CSimpleStringT*)((byte*)pApp + 64))));
				System.IO.File.Delete(new string(Module.GetString((ATL.CSimpleStringT*)((byte*)pApp + 68))));
			}
			catch(Exception)
			{
			}

			// Each native object is destroyed first, then its memory is freed.
			if(pApp != null)
			{
				Module.DestroyApp(pApp);
				Module.delete(pApp);
			}
			if(pComManage != null)
			{
				Module.DestroyComManage(pComManage);
				Module.delete(pComManage);
			}
			
			e.Cancel = false;
		}

		/// <summary>
		/// Nothing is sent while mCnctSendingFlag is set, and the counter holds until it clears.
		/// Otherwise mConnectCnt steps 0..5 and maps 1 to 5 to IIS1, IIS2, SDS1, SDS2 and EDS. At 6,
		/// default resets it to 0 and that tick sends nothing. One cycle is therefore 6 ticks, 3 s
		/// at 500 ms.
		/// </summary>
		public void Timer500_Tick ( object sender, System.EventArgs e)
		{
			int	ptn = 0;
			
			// While monitoring is shown, whole cycles alternate. Trace: a count of 0 flips
			// mMonitoringCnt from 0 to 1, and ticks 1 to 5 send IO status requests. At 6 the count
			// resets and flips it back to 0, and the next ticks 1 to 5 send connect requests.
			if( this.mMonitoring.Visible )
			{
				if(this.mCnctSendingFlag == false)
				{
					switch(mConnectCnt)
					{
						case 1:
							ptn = CConstCommPID.DIR_IIS1;
							break;
						case 2:
							ptn = CConstCommPID.DIR_IIS2;
							break;
						case 3:
							ptn = CConstCommPID.DIR_SDS1;
							break;
						case 4:
							ptn = CConstCommPID.DIR_SDS2;
							break;
						case 5:
							ptn = CConstCommPID.DIR_EDS;
							break;
						default:
							mConnectCnt = 0;
							break;
					}
	
					if(mConnectCnt == 0)
					{
						if(mMonitoringCnt == 1)
						{
							mMonitoringCnt = 0;
						}
						else
						{
							mMonitoringCnt = 1;
						}
					}
					else if(mMonitoringCnt == 1)
					{
						this.mMonitoring.SendIOStatusRequest(ptn);
					}
					else
					{
						this.mMainMenu.SendConnectRequest(ptn);
					}
					// Advances only on ticks that passed the flag check, so a busy tick retries
					// the same unit later.
					++mConnectCnt;
				}
			}
			else
			{
				// Other screens get only connect requests; the reset tick sends nothing, and
				// mMonitoringCnt keeps its value.
				if(this.mCnctSendingFlag == false)
				{
					switch(mConnectCnt)
					{
						case 1:
							ptn = CConstCommPID.DIR_IIS1;
							break;
						case 2:
							ptn = CConstCommPID.DIR_IIS2;
							break;
						case 3:
							ptn = CConstCommPID.DIR_SDS1;
							break;
						case 4:
							ptn = CConstCommPID.DIR_SDS2;
							break;
						case 5:
							ptn = CConstCommPID.DIR_EDS;
							break;
						default:
							mConnectCnt = 0;
							break;
					}
	
					if(mConnectCnt != 0)
					{
						this.mMainMenu.SendConnectRequest(ptn);
					}
					++mConnectCnt;
				}
			}

			return;
		}

		private void VALTAVOMain_Load ( object sender, System.EventArgs e )
		{
			int		i;
			int		menuwidth, menuheight, birthleft, birthtop;
			
			// mnuAdmin_Popup uses this cached value rather than checking the key again.
			WibuPresence = CheckWibuKey();

			// File and Help are turned back on at once; ConnectEquip below then enables all six
			// menus.
			EnableMenu(false);

			mnuFile.Enabled = true;
			mnuHelp.Enabled = true;

			Size	fsz;
			fsz = this.ClientSize;
			// The menu fills the client height above the status bar, less 4; with the designer
			// sizes that gives 734 - 22 - 4 = 708.
			this.mMainMenu.Height = fsz.Height - this.statusBar1.Height - 4;
			this.mMainMenu.Top = 0;
			this.mMainMenu.Left = 0;
			this.mMainMenu.MdiParent = this;				

			this.mMainMenu.Show();
			this.mMainMenu.EnableControls(1);
			this.ConnectEquip();


			menuwidth = this.mMainMenu.Width;
			menuheight = this.mMainMenu.Height;
			fsz = this.ClientSize;
			birthtop = 0;
			// Child screens start at the menu's right edge and take the rest of the width, less 5;
			// for example a 1016 client and a 200 menu give 811.
			birthleft = fsz.Width - this.mMainMenu.Width - 5;
			for(i = 1; i < 16; ++i)
			{
				this.mChildren[i].MdiParent = this;
				this.mChildren[i].Top = birthtop;
				this.mChildren[i].Left = menuwidth;
				this.mChildren[i].Height = menuheight;
				this.mChildren[i].Width = birthleft;
			}

			// ActivateChild and mnuShowMenu_Click restore these cached bounds later.
			mMenuWidth = this.mMainMenu.Width;
			mMenuHeight = this.mMainMenu.Height;
			mChildTop = birthtop;
			mChildLeft = menuwidth;
			mChildHeight = menuheight;
			mChildWidth = birthleft;

			// Leaves the first timer tick after loading free to send.
			mCnctSendingFlag = false;
			mCommErrFlag = false;
			return;
		}

		private void smnuCopy_Click(object sender, System.EventArgs e)
		{

		}

		private void smnuSaveLog_Click(object sender, System.EventArgs e)
		{
			// Only Hist and STestDL save; with any other screen active, the item does nothing.
			switch(this.mActiveChild)
			{
				case Child.Hist:
					this.mHist.SaveLog();
					break;
				case Child.STestDL:
					this.mSTestDL.SaveLog();
					break;
				default:
					break;
			}
		}

		private void smnuExit_Click (object sender, System.EventArgs e)
		{
			Exit();
		}

		private void smnuPaste_Click ( object sender, System.EventArgs e)
		{

		}

		private void smnuSelectAll_Click ( object sender, System.EventArgs e)
		{

		}

		private void smnuSWVer_Click (object sender, System.EventArgs e)
		{
			// Each menu handler shows its screen first, then tells the main menu of the change
			// with state 1.
			ActivateChild(Child.SoftVer);
			ChangeSWVer(1);
		}

		private void smnuTest_Click (object sender, System.EventArgs e)
		{
			ActivateChild(Child.STestSelect);
			ChangeTest(1);
		}

		private void smnuMonitoring_Click ( object sender, System.EventArgs e  )
		{
			ActivateChild(Child.Monitoring);
			ChangeMonitoring(1);
		}

		private void smnuOtherMainte_Click(object sender, System.EventArgs e)
		{
			ActivateChild(Child.OtherMainte);
			ChangeOtherMainte(1);
		}

		private void smnuSoftDown_Click ( object sender, System.EventArgs e  )
		{
			ActivateChild(Child.SoftDown);
			ChangeSoftDown(1);
		}

		private void smnuOtherAdmin_Click ( object sender, System.EventArgs e)
		{
			ActivateChild(Child.OtherAdmin);
			ChangeAdminMainte(1);
		}

		private void smnuContents_Click ( object sender, System.EventArgs e  )
		{
			showHelpFile ();
		}

		private void smnuAbout_Click ( object sender, System.EventArgs e )
		{
			FAbout		fAbout;

			// ShowDialog does not dispose the form, so it is disposed once the modal window
			// closes.
			fAbout = new FAbout();
			fAbout.ShowDialog();
			fAbout.Dispose();
		}

		private void mnuShowMenu_Click ( object sender, System.EventArgs e)
		{
			// ActivateChild does not place the main menu, so its bounds cached in Load are
			// restored here.
			this.mChildren[0].Top = 0;
			this.mChildren[0].Left = 0;
			this.mChildren[0].Width = mMenuWidth;
			this.mChildren[0].Height = mMenuHeight;

			ActivateChild(Child.MainMenu);
		}

		private void mnuFile_Popup ( object sender, System.EventArgs e)
		{
			bool		flag = false;

			// Save Log is enabled only if the active screen is Hist or STestDL and that screen
			// reports SaveEnabled.
			switch(mActiveChild)
			{
				case Child.Hist:
					flag = mHist.SaveEnabled;
					break;
				case Child.STestDL:
					flag = mSTestDL.SaveEnabled;
					break;
				default:
					break;
			}

			this.smnuSaveLog.Enabled = flag;
			this.smnuExit.Enabled = true;

			return;
		}

		private void mnuEdit_Popup ( object sender, System.EventArgs e)
		{
			this.smnuCopy.Enabled = false;
			this.smnuPaste.Enabled = false;
			this.smnuSelectAll.Enabled = false;

			return;
		}

		private void mnuMainte_Popup ( object sender, System.EventArgs e)
		{
			this.smnuSWVer.Enabled = true;
			this.smnuTest.Enabled = true;
			this.smnuMonitoring.Enabled = true;
			this.smnuOtherMainte.Enabled = true;

			return;
		}

		private void mnuAdmin_Popup ( object sender, System.EventArgs e)
		{
			// Both Administration items follow the key presence read at load.
			if(WibuPresence)
			{
				this.smnuSoftDown.Enabled = true;
				this.smnuOtherAdmin.Enabled = true;
			}
			else
			{
				this.smnuSoftDown.Enabled = false;
				this.smnuOtherAdmin.Enabled = false;
			}
			
			return;
		}

		private void mnuHelp_Popup ( object sender, System.EventArgs e)
		{
			this.smnuContents.Enabled = true;
			this.smnuAbout.Enabled = true;

			return;
		}

		private void VALTAVOMain_MdiChildActivate(object sender, System.EventArgs e)
		{
			// If no screen matches, as when ActiveMdiChild is null, mActiveChild keeps its
			// previous value.
			for(int i = 0; i < 16; ++i)
			{
				if(this.mChildren[i].Equals(base.ActiveMdiChild))
				{
					this.mActiveChild = (Child)i;
					break;
				}
			}
			return;
		}
	}
}
