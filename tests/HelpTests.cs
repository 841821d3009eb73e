using System;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

namespace VALTAVO.Tests
{
	public class HelpTests
	{
		[Fact]
		public void ContentsOpensOneHelpViewer()
		{
			VALTAVOMain main = Ui.Start();
			Process viewer = null;
			try
			{
				MenuItem contents = Ui.Field<MenuItem>(main, "smnuContents");
				contents.PerformClick();
				viewer = main.mHelpProcess;
				Assert.NotNull(viewer);
				// Gives the viewer time to exit if it were going to.
				Ui.Wait(1000);
				Assert.False(viewer.HasExited);
				// A second click reuses the running viewer instead of starting another.
				contents.PerformClick();
				Assert.Same(viewer, main.mHelpProcess);
			}
			finally
			{
				// The viewer is a separate process and would outlive the window.
				if (viewer != null && !viewer.HasExited)
					viewer.Kill();
				Ui.Stop(main);
			}
		}
	}
}
