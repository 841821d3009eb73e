using System;
using System.Windows.Forms;
using BaseForms;

namespace VALTAVO
{
	public class FOtherAdmin : FChildBaseForm
	{
		private VALTAVOMain mParent;

		public FOtherAdmin(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FOtherAdmin
			// 
			this.Name = "FOtherAdmin";
			this.Text = "PA-5 Sign Portable Test Equipment - Other Administration Screen -";
			this.ResumeLayout(false);
		}
	}
}
