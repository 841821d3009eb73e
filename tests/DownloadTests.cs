using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VALTAVO.Tests
{
	/// <summary>
	/// Software download, begun behind the licence check with ActivateChild(Child.SoftDown).
	/// </summary>
	public class DownloadTests : IDisposable
	{
		/// <summary>
		/// Every test writes its images under this folder; Dispose deletes it, so each test starts
		/// with an empty store.
		/// </summary>
		readonly string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Soft");
		readonly VALTAVOMain main;
		readonly FSoftDLfromVALTAVO screen;

		public DownloadTests()
		{
			main = Ui.Start();
			// The licence check does not stop the download screens opening (see
			// LicenceCheckFindsNoKeyButDownloadOpensBehindIt), so these tests need no key.
			main.ActivateChild(Child.SoftDown);
			Ui.Find<Button>(Ui.Field<Form>(main, "mSoftDownSelect"), "Button_FromValtavo").PerformClick();
			screen = Ui.Field<FSoftDLfromVALTAVO>(main, "mSoftDLfromVALTAVO");
		}

		public void Dispose()
		{
			Ui.Stop(main);
			if (Directory.Exists(store))
				Directory.Delete(store, true);
		}

		/// <summary>
		/// Fills the image with a repeating byte pattern, then overwrites its start with the ASCII
		/// version record. The record is what the screen lists for the unit.
		/// </summary>
		void PutImage(string unit, int size, string record)
		{
			byte[] image = new byte[size];
			for (int i = 0; i < size; i++)
				image[i] = (byte)(i * 31 + 7);
			System.Text.Encoding.ASCII.GetBytes(record).CopyTo(image, 0);
			Directory.CreateDirectory(Path.Combine(store, unit));
			File.WriteAllBytes(Path.Combine(store, unit, "APP.BIN"), image);
		}

		string[] UnitVersions(string unit)
		{
			ListBox list = Ui.Find<ListBox>(screen, "listBox_Version");
			Button get = Ui.Find<Button>(screen, "btn_GetVerInf");
			Ui.Find<RadioButton>(screen, "rdo_" + unit).Checked = true;
			get.PerformClick();
			// Waits until the button is enabled again and both of the unit's version entries have
			// arrived. A shorter list fails the assert.
			Assert.True(Ui.Pump(() => get.Enabled && list.Items.Count == 2));
			return Ui.Lines(list);
		}

		[Fact]
		public void ImageFromTheStoreBecomesTheUnitsVersion()
		{
			// The record's trailing spaces do not appear in the list entry; the pattern below ends
			// at "APPLICATION".
			PutImage("SDS1", 5000, "SDS1-A    0200  NEW APPLICATION     ");
			ListBox downloadable = Ui.Find<ListBox>(screen, "listBox_Version2");
			Ui.Find<RadioButton>(screen, "rdo_SDS1").Checked = true;
			Assert.Single(downloadable.Items);
			Assert.Matches(@"^SDS1-A\s+0200\s+NEW APPLICATION$", (string)downloadable.Items[0]);

			// Pressing download with nothing selected only gives the message and starts nothing.
			Ui.Find<Button>(screen, "btn_DLSlctSW").PerformClick();
			Assert.Contains("Select the software to download.", Ui.Messages);

			downloadable.SelectedIndex = 0;
			Form progress = Ui.Field<Form>(screen, "mProgress");
			bool switchedBack = false;
			// Once the progress window is showing and Module.bFstSTSflg is 2, this re-activates it
			// a single time, as if the user had switched back to it. switchedBack keeps it from
			// firing on later ticks.
			Ui.Tick += () =>
			{
				if (progress.Visible && Module.bFstSTSflg == 2 && !switchedBack)
				{
					switchedBack = true;
					Ui.Call(progress, "OnActivated", EventArgs.Empty);
				}
			};
			Ui.Find<Button>(screen, "btn_DLSlctSW").PerformClick();
			Assert.True(switchedBack);
			Assert.Contains("Download completed: the unit's CRC check passed.", Ui.Messages);
			// The whole 5000-byte image was sent: 5000 of 5000.
			Assert.Equal("5000", Ui.Find<Label>(progress, "lblValue1").Text);
			Assert.Equal("of 5000", Ui.Find<Label>(progress, "lblValue2").Text);

			// After a completed download the unit reports the new version.
			Assert.Matches(@"^SDS1-A\s+0200\s+NEW APPLICATION$", UnitVersions("SDS1")[0]);
			Assert.False(main.mCnctSendingFlag && main.mDownloadingFlag);
		}

		[Fact]
		public void UnitWithoutImageListsNothingToDownload()
		{
			PutImage("SDS1", 100, "SDS1-A    0300  OTHER               ");
			Ui.Find<RadioButton>(screen, "rdo_IIS1").Checked = true;
			Assert.Empty(Ui.Find<ListBox>(screen, "listBox_Version2").Items);
			Ui.Find<RadioButton>(screen, "rdo_SDS1").Checked = true;
			Ui.Find<RadioButton>(screen, "rdo_Data").Checked = true;
			Assert.Empty(Ui.Find<ListBox>(screen, "listBox_Version2").Items);
		}

		[Fact]
		public void AbortStopsTheDownloadAndTheUnitKeepsItsVersion()
		{
			// A 400000-byte image keeps the transfer running long enough for the abort to land
			// partway through.
			PutImage("SDS2", 400000, "SDS2-A    0900  TOO BIG             ");
			ListBox downloadable = Ui.Find<ListBox>(screen, "listBox_Version2");
			Ui.Find<RadioButton>(screen, "rdo_SDS2").Checked = true;
			downloadable.SelectedIndex = 0;
			Form progress = Ui.Field<Form>(screen, "mProgress");
			Button abort = Ui.Find<Button>(progress, "btnAbort");
			Label sent = Ui.Find<Label>(progress, "lblValue1");
			Ui.Tick += () =>
			{
				// Presses Abort only after some bytes have been sent, so the abort interrupts a
				// transfer already under way.
				if (progress.Visible && abort.Enabled && sent.Text != "0")
					abort.PerformClick();
			};
			Ui.Find<Button>(screen, "btn_DLSlctSW").PerformClick();

			Assert.Contains(Ui.Messages, m => m.StartsWith("Download aborted at "));
			Assert.True(int.Parse(sent.Text) < 400000);
			// An aborted download leaves the unit on its old version.
			Assert.DoesNotContain("0900", UnitVersions("SDS2")[0]);
		}

		[Fact]
		public unsafe void CrcRefusedByTheUnitEndsTheDownloadWithAnError()
		{
			FProgress progress = Ui.Field<FProgress>(screen, "mProgress");
			_tCOM_RESPONSE_PARAM rsp = new _tCOM_RESPONSE_PARAM();
			// A one-byte answer of 1 to this command is what the progress window treats as the
			// unit refusing the CRC.
			rsp.unit = 3;
			rsp.command = 16;
			rsp.length = 1;
			rsp.data[0] = 1;
			progress.ReceiveResponse(&rsp);
			Assert.Contains("CRC error: the unit did not take the software.", Ui.Messages);
			// The refusal closes the progress window with Abort and clears the sending flag.
			Assert.Equal(DialogResult.Abort, progress.DialogResult);
			Assert.False(main.mCnctSendingFlag);
		}
	}
}
