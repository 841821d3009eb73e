/*
 * Child screen that sets only its name and title, and keeps the main window in mParent.
 */
using System;
using System.Windows.Forms;
using BaseForms;

namespace VALTAVO
{
	public class FCRC : FChildBaseForm
	{
		private VALTAVOMain mParent;

		public FCRC(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FCRC
			// 
			this.Name = "FCRC";
			this.Text = "PA-5 Sign Portable Test Equipment - CRC Screen -";
			this.ResumeLayout(false);
		}
	}
}
