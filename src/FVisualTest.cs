using System;
using System.Windows.Forms;
using BaseForms;

namespace VALTAVO
{
	public class FVisualTest : FChildBaseForm
	{
		private VALTAVOMain mParent;

		public FVisualTest(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FVisualTest
			// 
			this.Name = "FVisualTest";
			this.Text = "PA-5 Sign Portable Test Equipment - Visual Test Screen -";
			this.ResumeLayout(false);
		}
	}
}
