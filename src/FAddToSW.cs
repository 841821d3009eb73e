/*
 * Child screen that sets only its name and title, and keeps the main window in mParent.
 */
using System;
using System.Windows.Forms;
using BaseForms;

namespace VALTAVO
{
	public class FAddToSW : FChildBaseForm
	{
		private VALTAVOMain mParent;

		public FAddToSW(VALTAVOMain form)
		{
			mParent = form;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FAddToSW
			// 
			this.Name = "FAddToSW";
			this.Text = "PA-5 Sign Portable Test Equipment - Add to Software Screen -";
			this.ResumeLayout(false);
		}
	}
}
