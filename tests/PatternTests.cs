using System;
using System.Windows.Forms;
using Xunit;

namespace VALTAVO.Tests
{
	public class PatternTests
	{
		[Fact]
		public void UnitShowsTheTextSentAndAnEmptyTextIsRefused()
		{
			VALTAVOMain main = Ui.Start();
			try
			{
				main.ActivateChild(Child.PatternTest);
				Form screen = Ui.Field<Form>(main, "mPatternTest");
				Button send = Ui.Find<Button>(screen, "btn_Exec");
				TextBox text = Ui.Find<TextBox>(screen, "txt_Rq_TXT");
				Ui.Find<RadioButton>(screen, "rdo_SDS2").Checked = true;

				send.PerformClick();
				// Message boxes are only read on a timer tick, so the test pumps until the box has
				// been seen.
				Assert.True(Ui.Pump(() => Ui.Messages.Count == 1));
				Assert.Contains("Enter the test string.", Ui.Messages[0]);
				// A refused send leaves the button usable.
				Assert.True(send.Enabled);

				text.Text = "NEXT STOP CENTRAL";
				send.PerformClick();
				Assert.True(Ui.Pump(() => Ui.Messages.Count == 2));
				Assert.Contains("SDS2 now shows \"NEXT STOP CENTRAL\".", Ui.Messages[1]);
				Assert.True(send.Enabled);
			}
			finally
			{
				Ui.Stop(main);
			}
		}
	}
}
