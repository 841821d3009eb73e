using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ATL;
using Label = System.Windows.Forms.Label;
using Xunit;

namespace VALTAVO.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsMainWindowWithPanelAndAdministrationLocked()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				Ui.Wait(300);
				Assert.Equal("PA-5 Sign Portable Test Equipment Version 0.5", main.Text);
				Form menu = Ui.Field<Form>(main, "mMainMenu");
				Assert.True(menu.Visible);
				Assert.Equal(0, menu.Left);
				Assert.Equal("NOT PRESENT", Ui.Find<Label>(menu, "lbl_Wibu").Text);
				Assert.False(main.WibuPresence);
				// The admin items' Enabled state is set when the menu pops up, so the handler is
				// called first.
				Ui.Call(main, "mnuAdmin_Popup", main, EventArgs.Empty);
				Assert.False(Ui.Field<MenuItem>(main, "smnuSoftDown").Enabled);
				Assert.False(Ui.Field<MenuItem>(main, "smnuOtherAdmin").Enabled);

				Ui.Field<MenuItem>(main, "smnuOtherMainte").PerformClick();
				Ui.Find<Button>(Ui.Field<Form>(main, "mOtherMainte"), "btn_Log").PerformClick();
				Form logSelect = Ui.Field<Form>(main, "mLogSelect");
				Assert.True(logSelect.Visible);
				// Opening the log selection hides the maintenance screen.
				Assert.False(Ui.Field<Form>(main, "mOtherMainte").Visible);
				menu.Close();
				Assert.False(menu.Visible);
				Ui.Field<MenuItem>(main, "mnuShowMenu").PerformClick();
				Assert.True(menu.Visible);
			}
			finally
			{
				Ui.Stop(main);
			}
		}

		[Fact]
		public unsafe void ExitWithAnAnswerWaitingDeletesTheWorkFilesAndEndsTheReceiveThread()
		{
			VALTAVOMain main = Ui.Start();
			// These two paths are created here so the test can check that exit deletes them.
			string image = new string(Module.GetString((CSimpleStringT*)((byte*)VALTAVOMain.pApp + 64)));
			string index = new string(Module.GetString((CSimpleStringT*)((byte*)VALTAVOMain.pApp + 68)));
			File.WriteAllText(image, "image");
			File.WriteAllText(index, "index");
			// pComManage is private; a dynamic method that skips visibility returns it as an
			// IntPtr.
			DynamicMethod read = new DynamicMethod("pComManage", typeof(IntPtr), new[] { typeof(VALTAVOMain) }, typeof(VALTAVOMain), true);
			ILGenerator il = read.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldfld, typeof(VALTAVOMain).GetField("pComManage", BindingFlags.NonPublic | BindingFlags.Instance));
			il.Emit(OpCodes.Ret);
			// Addresses are read as 32-bit ints, which matches the 32-bit string address asserted
			// in CStringKeepsTextGrowsAndShares.
			int comMain = *(int*)(IntPtr)read.Invoke(null, new object[] { main });
			// The word at offset 4 is a GCHandle to the receive thread.
			Thread receive = (Thread)GCHandle.FromIntPtr((IntPtr)(*(int*)((nint)comMain + 4))).Target;

			// The close is queued first; a connect answer then waits for the window behind it.
			Ui.Field<MenuItem>(main, "smnuExit").PerformClick();
			// Drives the half-second timer by hand until a connect send is outstanding.
			while(!main.mCnctSendingFlag)
				main.Timer500_Tick(null, EventArgs.Empty);
			// Sleeps without pumping, so the answer arrives while the close is still waiting in
			// the queue.
			Thread.Sleep(300);
			Assert.True(Ui.Pump(() => main.IsDisposed));
			Ui.Wait(500);
			Ui.Stop(main);

			Assert.False(receive.IsAlive);
			Assert.False(File.Exists(image));
			Assert.False(File.Exists(index));
		}

		[Fact]
		public void AboutShowsTheRelease()
		{
			Assert.Equal("Release 0.5", Ui.Field<Label>(new FAbout(), "Label3").Text);
		}

		[Fact]
		public unsafe void CStringKeepsTextGrowsAndShares()
		{
			// Four bytes: the object holds only its buffer pointer.
			CStringT* s = (CStringT*)Module.@new(4);
			IntPtr text = Marshal.StringToHGlobalAnsi("VALTAVO");
			Module.ConstructFromString(s, (sbyte*)text);
			Assert.Equal("VALTAVO", new string(Module.GetString((CSimpleStringT*)s)));
			Assert.True((long)Module.GetString((CSimpleStringT*)s) < 0x100000000L);

			CSimpleStringT* copy = (CSimpleStringT*)Module.@new(4);
			Module.CopyConstruct(copy, (CSimpleStringT*)s);
			// A copy shares the original's buffer; the addresses are equal.
			Assert.Equal((long)Module.GetString((CSimpleStringT*)s), (long)Module.GetString(copy));

			// Writing to a shared string gives it a buffer of its own; the copy keeps the text.
			IntPtr longer = Marshal.StringToHGlobalAnsi("PA-5 SIGN PORTABLE TEST EQUIPMENT");
			Module.SetString((CSimpleStringT*)s, (sbyte*)longer);
			Assert.Equal("VALTAVO", new string(Module.GetString(copy)));
			Assert.Equal("PA-5 SIGN PORTABLE TEST EQUIPMENT", new string(Module.GetString((CSimpleStringT*)s)));

			// Setting null leaves an empty string.
			Module.SetString((CSimpleStringT*)s, null);
			Assert.Equal("", new string(Module.GetString((CSimpleStringT*)s)));
			Marshal.FreeHGlobal(text);
			Marshal.FreeHGlobal(longer);
		}

		[Fact]
		public void LicenceCheckFindsNoKeyButDownloadOpensBehindIt()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				Assert.False(main.CheckWibuKey());
				main.ActivateChild(Child.SoftDown);
				Assert.True(Ui.Field<Form>(main, "mSoftDownSelect").Visible);
			}
			finally
			{
				Ui.Stop(main);
			}
		}
	}
}
