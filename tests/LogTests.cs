using System;
using System.IO;
using System.Windows.Forms;
using VALTAVO.Logs;
using Xunit;

namespace VALTAVO.Tests
{
	public class LogTests
	{
		[Fact]
		public void HistoricalDataDownloadsSavesAndViews()
		{
			VALTAVOMain main = Ui.Start();
			// A unique folder per run, so the single-file check below sees only this save.
			string folder = Path.Combine(Path.GetTempPath(), "valtavo-logs-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				main.ActivateChild(Child.Hist);
				FLogView hist = Ui.Field<FLogView>(main, "mHist");
				Ui.Find<RadioButton>(hist, "rdo_IIS2").Checked = true;
				Ui.Find<Button>(hist, "cmdRefresh").PerformClick();
				string[] lines = Ui.Lines(Ui.Find<ListBox>(hist, "ListBox1"));
				Assert.Equal(12, lines.Length);
				Assert.Matches(@"^0001  \d\d-\d\d-2026  \d\d:\d\d:\d\d    IIS2    (OCCURRED|RECOVERED)    \S", lines[0]);
				Assert.True(hist.SaveEnabled);
				Assert.Equal("NOT SAVED", Ui.Find<Label>(Ui.Field<Form>(main, "mMainMenu"), "lbl_LogStatus").Text);

				// File > Save Log: the dialog offers the log's own name; Save is pressed in it.
				SaveFileDialog dialog = Ui.Field<SaveFileDialog>(hist, "saveFileDialog1");
				// The dialog's form and Save button are private and are reached by reflection. The
				// tick presses Save as soon as the form shows.
				dialog.InitialDirectory = folder;
				System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
				Form dialogForm = (Form)typeof(CommonDialog).Assembly.GetType("System.Windows.Forms.FileDialog").GetField("form", flags).GetValue(dialog);
				Button save = (Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(dialog);
				Ui.Tick += () =>
				{
					if (dialogForm.Visible)
						save.PerformClick();
				};
				Ui.Call(main, "smnuSaveLog_Click", main, EventArgs.Empty);
				string[] saved = Directory.GetFiles(folder);
				Assert.Single(saved);
				Assert.Matches(@"^LOG_IIS2_HISTORICAL_\d\d-\d\d-\d{4}_\d\d-\d\d-\d\d\.TXT$", Path.GetFileName(saved[0]));
				// 13 lines: a header line plus the 12 records.
				Assert.Equal(13, File.ReadAllLines(saved[0]).Length);
				Assert.Equal("SAVED", Ui.Find<Label>(Ui.Field<Form>(main, "mMainMenu"), "lbl_LogStatus").Text);

				main.ActivateChild(Child.ViewFile);
				FLogView view = Ui.Field<FLogView>(main, "mViewFile");
				view.OpenLog(saved[0]);
				Assert.Equal(lines, Ui.Lines(Ui.Find<ListBox>(view, "ListBox1")));

				string notLog = Path.Combine(folder, "NOTES.TXT");
				File.WriteAllText(notLog, "shopping list\nmilk\n");
				// A file that is not a log gives a message and leaves the list as it was.
				view.OpenLog(notLog);
				Assert.True(Ui.Pump(() => Ui.Messages.Exists(m => m.Contains("NOTES.TXT is not a log file."))));
				Assert.Equal(lines, Ui.Lines(Ui.Find<ListBox>(view, "ListBox1")));
			}
			finally
			{
				Ui.Stop(main);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void SelfTestListsTheUnitsItems()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				main.ActivateChild(Child.STestDL);
				FLogView test = Ui.Field<FLogView>(main, "mSTestDL");
				Ui.Find<RadioButton>(test, "rdo_SDS2").Checked = true;
				Ui.Find<Button>(test, "cmdRefresh").PerformClick();
				string[] lines = Ui.Lines(Ui.Find<ListBox>(test, "ListBox1"));
				Assert.Equal(6, lines.Length);
				Assert.Contains("SDS2    NG    LED DRIVER", lines[2]);
				Assert.Contains("SDS2    OK    RAM CHECK", lines[0]);
				Assert.True(test.SaveEnabled);
			}
			finally
			{
				Ui.Stop(main);
			}
		}

		[Fact]
		public void LogDownloadWithNoAnswerGivesAMessageAndAnEmptyList()
		{
			// EDS is switched off, so it never answers.
			VALTAVOMain main = Ui.Start("EDS");
			try
			{
				main.ActivateChild(Child.Hist);
				FLogView hist = Ui.Field<FLogView>(main, "mHist");
				Ui.Find<RadioButton>(hist, "rdo_EDS").Checked = true;
				Ui.Find<Button>(hist, "cmdRefresh").PerformClick();
				Assert.Contains(Ui.Messages, m => m.Contains("No answer from the unit."));
				Assert.Empty(Ui.Find<ListBox>(hist, "ListBox1").Items);
				// With no records there is nothing to save.
				Assert.False(hist.SaveEnabled);
			}
			finally
			{
				Ui.Stop(main);
			}
		}

		static unsafe _tCOM_RESPONSE_PARAM Records(int unit, params byte[][] records)
		{
			_tCOM_RESPONSE_PARAM rsp = new _tCOM_RESPONSE_PARAM();
			rsp.unit = unit;
			// Records are appended back to back, and length counts every byte added.
			rsp.status = 1;
			foreach (byte[] r in records)
				for (int i = 0; i < r.Length; i++)
					rsp.data[rsp.length++] = r[i];
			return rsp;
		}

		static byte[] Record(int number, byte condition, string description)
		{
			byte[] r = new byte[30];
			// A 30-byte record: the number, high byte first (258 gives 1, 2), then fixed date and
			// time bytes, then the condition at byte 9. The 20-character description starts at
			// byte 10.
			new byte[] { (byte)(number >> 8), (byte)number, 0x07, 0xEA, 3, 4, 13, 5, 9, condition }.CopyTo(r, 0);
			System.Text.Encoding.ASCII.GetBytes(description.PadRight(20)).CopyTo(r, 10);
			return r;
		}

		[Fact]
		public unsafe void RecordsAreParsedSavedAndReadBack()
		{
			LogData log = new HistoricalLogData();
			// Unit 3 is listed as SDS1. Condition 1 reads OCCURRED and 0 reads RECOVERED.
			_tCOM_RESPONSE_PARAM rsp = Records(3, Record(258, 1, "DOOR SENSOR FAULT"), Record(259, 0, "LON TIMEOUT"));
			string[] lines = log.SetLogs(&rsp, rsp.length);
			Assert.Equal(new[] {
				"0258  03-04-2026  13:05:09    SDS1    OCCURRED    DOOR SENSOR FAULT",
				"0259  03-04-2026  13:05:09    SDS1    RECOVERED    LON TIMEOUT" }, lines);
			// A part record at the end is not taken.
			rsp = Records(3, Record(260, 0, "X"));
			// One byte short of a full 30-byte record.
			rsp.length = 29;
			Assert.Empty(log.SetLogs(&rsp, rsp.length));
			// The rejected part record is not counted.
			Assert.Equal(2, log.LogCount);

			string file = Path.GetTempFileName();
			try
			{
				log.Time = "13:05:09";
				// date is private; it is set here so the header line is predictable.
				typeof(LogData).GetField("date", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(log, "03-04-2026");
				log.SaveLogs(file);
				// The header holds the log kind, record count, date, time and unit.
				Assert.Equal("HISTORICAL,2,03-04-2026,13:05:09,SDS1", File.ReadAllLines(file)[0]);
				Assert.Equal(lines, new HistoricalLogData().GetLogs(file, 0));
				// The second argument is the index of the first record returned.
				Assert.Equal(new[] { lines[1] }, new HistoricalLogData().GetLogs(file, 1));

				File.AppendAllText(file, "SDS1,0261,03-04-2026,13:05:09,EXTRA,OK\n");
				// One more record line after the saved ones makes reading throw FormatException.
				Assert.Throws<FormatException>(() => new HistoricalLogData().GetLogs(file, 0));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
