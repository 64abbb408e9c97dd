// Stands in for DevAge.Windows.Forms.DevAgeTextBoxButton of the grid library (not served): a text box with a
// "..." button that raises DialogOpen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevAge.Windows.Forms
{
	public class DevAgeTextBoxButton : UserControl
	{
		internal readonly TextBox TextBox = new TextBox();
		readonly Button button = new Button();

		public event EventHandler DialogOpen;

		public DevAgeTextBoxButton()
		{
			BackColor = SystemColors.Window;
			TextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			TextBox.Dock = DockStyle.Fill;
			button.Width = 22;
			button.Dock = DockStyle.Right;
			button.TabStop = false;
			button.FlatStyle = FlatStyle.Flat;
			// The dots are painted here: a button's own text needs more height than a grid row gives.
			button.Paint += delegate(object sender, PaintEventArgs e)
			{
				TextRenderer.DrawText(e.Graphics, "...", button.Font, button.ClientRectangle, button.ForeColor,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
			};
			button.Click += delegate { if (DialogOpen != null) DialogOpen(this, EventArgs.Empty); };
			Controls.Add(TextBox);
			Controls.Add(button);
		}

		/// <summary>The text shown; any value set is shown as its ToString().</summary>
		public object Value
		{
			get { return TextBox.Text; }
			set { TextBox.Text = value == null ? "" : value.ToString(); }
		}
	}
}
