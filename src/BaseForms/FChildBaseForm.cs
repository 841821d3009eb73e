using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BaseForms
{
	/// <summary>
	/// Base of the screens that VALTAVOMain shows beside its main menu.
	/// </summary>
	public class FChildBaseForm : System.Windows.Forms.Form
	{
		public FChildBaseForm()
		{
			InitializeComponent();
		}

		public virtual void EnableControls(int connect)
		{
			EnableControls(connect != 0);
		}

		/// <summary>
		/// Screens with controls to lock override this.
		/// </summary>
		public virtual void EnableControls(bool flag)
		{
		}

		/// <summary>
		/// Closing by the title bar only hides the screen, so ActivateChild can show it again.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.Hide();
			e.Cancel = true;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FChildBaseForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.SystemColors.Desktop;
			this.ClientSize = new System.Drawing.Size(834, 671);
			this.Name = "FChildBaseForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
	}
}
