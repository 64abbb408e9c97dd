/*
 * Wraps SaveFileDialog to append a fixed extension when a chosen filter index is selected, and to
 * ask before replacing an existing file. The dialog's own overwrite prompt is turned off. Instead,
 * the FileOk handler checks the name with the extension applied, and answering No cancels the OK
 * so the dialog stays open.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace PortfolioCommon.dialogs
{
	public class SaveAsEx
	{
		private SaveFileDialog			m_save_file_dialog;
		private string					m_def_extension;

		private void	construct()
		{
			m_save_file_dialog				= new SaveFileDialog();
			m_save_file_dialog.AddExtension	= true;
			m_save_file_dialog.SupportMultiDottedExtensions	= true;
			m_save_file_dialog.OverwritePrompt = false;
			m_save_file_dialog.FileOk += new CancelEventHandler(OnFileDlgOK);
		}
		/// <summary>
		/// -1 is used by the parameterless constructor, which also leaves the extension null, so
		/// nothing is appended.
		/// </summary>
		private int						m_def_filter_index = -1;
		public	SaveAsEx(string auto_append_extension)
		{
			construct();
			// FilterIndex is one-based, so 1 means the first filter in Filter.
			m_def_filter_index	= 1;
			m_def_extension		= auto_append_extension;
		}
		public			SaveAsEx(int _filter_index_for_check, string auto_append_extension)
		{
			construct();
			m_def_filter_index	= _filter_index_for_check;
			m_def_extension		= auto_append_extension;
		}
		public			SaveAsEx()
		{
			construct();
			m_def_filter_index	= -1;
			m_def_extension		= null;
		}

		public DialogResult	ShowDialog()
		{
			return m_save_file_dialog.ShowDialog();
		}

		public string		Filter
		{
			get { return m_save_file_dialog.Filter; }
			set { m_save_file_dialog.Filter = value; }
		}
		public string		FileName
		{
			get 
			{
				// The returned name includes the appended extension, not necessarily what the user
				// typed.
				return AutoAddExtension(m_save_file_dialog.FileName); 
			}
			set { m_save_file_dialog.FileName = value; }
		}
		public int			FilterIndex
		{
			get { return m_save_file_dialog.FilterIndex; }
			set { m_save_file_dialog.FilterIndex = value; }
		}
		public string AutoAppendExtension
		{
			get { return m_def_extension; }
			set { m_def_extension = value; }
		}

		private string		AutoAddExtension(string FileName)
		{
			// Example: extension ".txt" with filter index 1 selected. "report" becomes
			// "report.txt", and "report.txt" stays as it is. The test is an exact string compare,
			// so "a.TXT" becomes "a.TXT.txt".
			if( null != m_def_extension && m_def_filter_index == m_save_file_dialog.FilterIndex )
			{
				if( Path.GetExtension(FileName) != m_def_extension )
					return FileName + m_def_extension;
			}
			return FileName;
		}

		private void OnFileDlgOK(object sender,CancelEventArgs e)
		{
			// Uses the FileName property so the existence check sees the final name with the
			// extension.
			string _file_name = FileName;
			if( File.Exists(_file_name) )
			{
				string message = string.Format("File {0} already exists.\nDo replace it?", _file_name);
				if( DialogResult.No == ProductPathInfo.MessageBox(message, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) )
					e.Cancel = true; 
			}
		}
	}
}
