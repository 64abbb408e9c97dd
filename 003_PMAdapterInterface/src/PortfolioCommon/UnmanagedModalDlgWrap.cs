/*
 * Invisible, borderless form used as a short-lived owner window. Once shown, it passes its window
 * handle to the activator and then closes itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PortfolioCommon
{
	class UnmanagedModalDlgWrap : Form
	{
		private System.ComponentModel.IContainer components = null;
		IModalDlgActivator m_activator;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// UnmanagedModalDlgWrap
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.AutoValidate = AutoValidate.Disable;
			this.ClientSize = new Size(4, 0);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UnmanagedModalDlgWrap";
			this.Opacity = 0D;
			this.Padding = new Padding(9);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.TransparencyKey = SystemColors.Control;
			this.Shown += new EventHandler(UnmanagedModalDlgWrap_Shown);
			this.ResumeLayout(false);
		}
		#endregion

		public UnmanagedModalDlgWrap()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must be set before the form is shown, because the Shown handler calls the activator.
		/// </summary>
		public IModalDlgActivator Activator
		{
			set { m_activator = value; }
		}

		private void UnmanagedModalDlgWrap_Shown(object sender, EventArgs e)
		{
			try
			{
				m_activator.Activate(Handle);
			}
			finally
			{
				// Closing in finally ensures the form closes even if Activate throws.
				Close();
			}
		}
	}
}
