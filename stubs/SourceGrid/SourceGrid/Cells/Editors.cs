// Stands in for the cell editors of the grid library SourceGrid (not served): an editor shows a control over
// the cell being edited; TextBoxButton's control is a text box with a "..." button.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevAge.Windows.Forms;

namespace SourceGrid.Cells.Editors
{
	public abstract class EditorBase
	{
		internal readonly Type ValueType;

		protected EditorBase(Type valueType)
		{
			ValueType = valueType;
			EditableMode = EditableMode.AnyKey | EditableMode.DoubleClick | EditableMode.F2Key;
		}

		/// <summary>The user actions that start an edit.</summary>
		public EditableMode EditableMode { get; set; }
	}

	/// <summary>An editor that edits through a control the grid places over the cell.</summary>
	public abstract class EditorControlBase : EditorBase
	{
		internal readonly Control EditorControl;
		internal CellContext? Editing;

		internal EditorControlBase(Type valueType, Control editorControl) : base(valueType)
		{
			EditorControl = editorControl;
		}

		/// <summary>Called as an edit starts, before the control is shown; fills the control from the cell.</summary>
		protected virtual void OnStartingEdit(CellContext cellContext, Control editorControl)
		{
		}

		internal void StartingEdit(CellContext cellContext, char? typed)
		{
			Editing = cellContext;
			OnStartingEdit(cellContext, EditorControl);
			if (typed.HasValue)
				TypeFirst(typed.Value);
			else
				SelectAll();
		}

		internal abstract string EditedText { get; }
		internal abstract void TypeFirst(char c);
		internal abstract void SelectAll();
		internal abstract void FocusControl();

		/// <summary>
		/// Stores the edited text, converted to the editor's value type, in the cell being edited (its controllers
		/// see it in OnValueChanging first). False when no edit is under way.
		/// </summary>
		public bool ApplyEdit()
		{
			if (!Editing.HasValue)
				return false;
			string text = EditedText;
			object value = ValueType == typeof(string) ? text : TypeDescriptor.GetConverter(ValueType).ConvertFromString(text);
			Editing.Value.Cell.Value = value;
			return true;
		}
	}

	public class TextBoxButton : EditorControlBase
	{
		public TextBoxButton(Type valueType) : base(valueType, new DevAgeTextBoxButton())
		{
		}

		public DevAgeTextBoxButton Control { get { return (DevAgeTextBoxButton)EditorControl; } }

		protected override void OnStartingEdit(CellContext cellContext, System.Windows.Forms.Control editorControl)
		{
			base.OnStartingEdit(cellContext, editorControl);
			Control.Value = cellContext.Value;
		}

		internal override string EditedText { get { return Control.TextBox.Text; } }

		internal override void TypeFirst(char c)
		{
			Control.TextBox.Text = c.ToString();
			Control.TextBox.SelectionStart = 1;
		}

		internal override void SelectAll()
		{
			Control.TextBox.SelectAll();
		}

		internal override void FocusControl()
		{
			Control.TextBox.Focus();
		}
	}
}
