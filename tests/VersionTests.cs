/*
 * Checks the software-version screen end to end through the Ui helpers. The first test checks that
 * the listed version lines depend on which radio buttons are checked. The second test starts with
 * one unit named in the environment variable and expects a captured message box with the button
 * enabled again. Each test calls Ui.Stop in a finally block so the window and timer are released
 * even when an assertion fails.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace VALTAVO.Tests
{
	public class VersionTests
	{
		[Fact]
		public void SystemSwVersionListsTheChosenUnitsVersions()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				main.ActivateChild(Child.SoftVer);
				Form screen = Ui.Field<Form>(main, "mSoftVer");
				ListBox list = Ui.Find<ListBox>(screen, "listBox_Version");
				Button get = Ui.Find<Button>(screen, "btn_GetVerInf");

				Ui.Find<RadioButton>(screen, "rdo_SDS1").Checked = true;
				get.PerformClick();
				// The button is disabled while a request runs, so waiting for it to be enabled
				// again, along with the item count, shows that the reply is complete.
				Assert.True(Ui.Pump(() => get.Enabled && list.Items.Count == 2));
				Assert.StartsWith("SDS1-A", (string)list.Items[0]);
				Assert.Matches(@"^SDS1-B\s+0010\s+BOOT LOADER$", (string)list.Items[1]);

				Ui.Find<RadioButton>(screen, "rdo_EDS").Checked = true;
				// A second radio button is checked here, while the SDS1 case relied on the
				// screen's default for that choice.
				Ui.Find<RadioButton>(screen, "rdo_Data").Checked = true;
				get.PerformClick();
				Assert.True(Ui.Pump(() => get.Enabled && list.Items.Count == 1));
				Assert.Matches(@"^EDS-D\s+0307\s+DISPLAY DATA$", (string)list.Items[0]);
			}
			finally
			{
				Ui.Stop(main);
			}
		}

		[Fact]
		public void SwitchedOffUnitGivesAMessageAndUnlocksTheScreen()
		{
			VALTAVOMain main = Ui.Start("SDS1");
			try
			{
				main.ActivateChild(Child.SoftVer);
				Form screen = Ui.Field<Form>(main, "mSoftVer");
				Button get = Ui.Find<Button>(screen, "btn_GetVerInf");
				Ui.Find<RadioButton>(screen, "rdo_SDS1").Checked = true;
				get.PerformClick();
				// Checked right after the click, this shows the request keeps running after
				// PerformClick has returned.
				Assert.False(get.Enabled);
				// Ui's timer closes the message box and records its text, so the test waits for
				// that text, allowing up to 10 s.
				Assert.True(Ui.Pump(() => Ui.Messages.Exists(m => m.Contains("No answer from the unit.")), 10000));
				Assert.True(get.Enabled);
				Assert.Empty(Ui.Find<ListBox>(screen, "listBox_Version").Items);
			}
			finally
			{
				Ui.Stop(main);
			}
		}
	}
}
