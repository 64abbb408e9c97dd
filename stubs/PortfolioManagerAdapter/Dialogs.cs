// Stands in for the host's portfolio engine: its symbol and signal pickers, strategy views and
// reports are replaced by these plain dialogs, each titled as a stand-in.
using System;
using System.Drawing;
using System.Windows.Forms;
using PMAdapterInterface.environment;

namespace PortfolioManagerAdapter
{
	static class Dialogs
	{
		const string Suffix = " (stand-in engine)";

		internal static IWin32Window Owner(IEnvironment _env)
		{
			try
			{
				return Control.FromHandle(_env.MainHwnd);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// One plain prompt for a name; null when cancelled.
		/// </summary>
		internal static string AskName(IEnvironment _env, string _what, string _initial)
		{
			using (Form form = MakeForm(_what + Suffix, 420, 104))
			{
				Label label = new Label();
				label.Text = "The host's picker is not present. " + _what + " name:";
				label.SetBounds(10, 10, 400, 20);
				TextBox box = new TextBox();
				box.Text = _initial;
				box.SetBounds(10, 34, 400, 22);
				form.Controls.Add(label);
				form.Controls.Add(box);
				AddButtons(form, 66, true);
				return form.ShowDialog(Owner(_env)) == DialogResult.OK ? box.Text.Trim() : null;
			}
		}

		/// <summary>
		/// A multi-line text to edit; null when cancelled.
		/// </summary>
		internal static string EditText(IEnvironment _env, string _title, string _prompt, string _text)
		{
			using (Form form = MakeForm(_title + Suffix, 480, 340))
			{
				TextBox box = TextArea(form, _prompt, _text, false);
				AddButtons(form, 300, true);
				return form.ShowDialog(Owner(_env)) == DialogResult.OK ? box.Text.Replace("\r\n", System.Environment.NewLine) : null;
			}
		}

		internal static void ShowText(IEnvironment _env, string _title, string _text)
		{
			using (Form form = MakeForm(_title + Suffix, 560, 420))
			{
				TextArea(form, null, _text, true);
				AddButtons(form, 380, false);
				form.ShowDialog(Owner(_env));
			}
		}

		static Form MakeForm(string _title, int _width, int _height)
		{
			Form form = new Form();
			form.Text = _title;
			form.ClientSize = new Size(_width, _height);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			return form;
		}

		static TextBox TextArea(Form _form, string _prompt, string _text, bool _readOnly)
		{
			int top = 10;
			if (_prompt != null)
			{
				Label label = new Label();
				label.Text = _prompt;
				label.SetBounds(10, 10, _form.ClientSize.Width - 20, 20);
				_form.Controls.Add(label);
				top = 34;
			}
			TextBox box = new TextBox();
			box.Multiline = true;
			box.ScrollBars = ScrollBars.Both;
			box.WordWrap = false;
			box.ReadOnly = _readOnly;
			box.AcceptsReturn = !_readOnly;
			box.Text = (_text ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
			box.SetBounds(10, top, _form.ClientSize.Width - 20, _form.ClientSize.Height - top - 54);
			_form.Controls.Add(box);
			// Nothing selected on opening: the caret at the start of a report, at the end of a text to edit.
			_form.Shown += delegate { box.Select(_readOnly ? 0 : box.TextLength, 0); };
			return box;
		}

		static void AddButtons(Form _form, int _top, bool _cancel)
		{
			Button ok = new Button();
			ok.Text = _cancel ? "OK" : "Close";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(_form.ClientSize.Width - (_cancel ? 180 : 90), _top, 80, 26);
			_form.Controls.Add(ok);
			_form.AcceptButton = ok;
			if (_cancel)
			{
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(_form.ClientSize.Width - 90, _top, 80, 26);
				_form.Controls.Add(cancel);
				_form.CancelButton = cancel;
			}
			else
			{
				_form.CancelButton = ok;
			}
		}
	}
}
