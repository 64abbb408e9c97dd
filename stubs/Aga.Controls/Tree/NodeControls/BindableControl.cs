// Stands in for Aga.Controls.Tree.NodeControls.BindableControl (tree control library, not served): a node
// control showing the model node's property named by DataPropertyName.
using System;
using System.Reflection;

namespace Aga.Controls.Tree.NodeControls
{
	public abstract class BindableControl : NodeControl
	{
		private string dataPropertyName = string.Empty;

		public string DataPropertyName
		{
			get { return dataPropertyName; }
			set
			{
				dataPropertyName = value ?? string.Empty;
				if (Parent != null)
					Parent.FullUpdate();
			}
		}

		/// <summary>When set, typing in the tree jumps to the next node whose value starts with the typed
		/// characters.</summary>
		public bool IncrementalSearchEnabled { get; set; }

		private PropertyInfo FindProperty(object item)
		{
			if (item == null || dataPropertyName.Length == 0)
				return null;
			return item.GetType().GetProperty(dataPropertyName, BindingFlags.Public | BindingFlags.Instance);
		}

		internal object GetValue(TreeNodeAdv node)
		{
			PropertyInfo p = FindProperty(node.Tag);
			return p == null || !p.CanRead ? null : p.GetValue(node.Tag, null);
		}

		internal void SetValue(TreeNodeAdv node, object value)
		{
			PropertyInfo p = FindProperty(node.Tag);
			if (p == null || !p.CanWrite)
				throw new InvalidOperationException("Property '" + dataPropertyName + "' cannot be set on " +
					(node.Tag == null ? "null" : node.Tag.GetType().Name) + ".");
			p.SetValue(node.Tag, value, null);
		}
	}
}
