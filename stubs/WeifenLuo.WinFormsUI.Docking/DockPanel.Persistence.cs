// Stands in for the layout saving and loading of WeifenLuo.WinFormsUI.Docking.DockPanel (docking library,
// not usable here): SaveAsXml writes the side portions, every content (its persist string, the full name
// of its type, and whether it is hidden), each area's tree of splits and panes and the active document;
// LoadFromXml reads that back, asking the DeserializeDockContent callback for each saved persist string.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace WeifenLuo.WinFormsUI.Docking
{
	public partial class DockPanel
	{
		/// <summary>
		/// This layout format, with areas holding trees of splits and panes, differs from the
		/// library's, which keeps panes, dock windows and float windows in separate lists under
		/// format version 1.0. Layout files written by one therefore do not load in the other.
		/// </summary>
		private const string LayoutFormatVersion = "1";

		/// <summary>Writes the layout to the stream (left open) in the given encoding.</summary>
		public void SaveAsXml(Stream stream, Encoding encoding)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = encoding;
			settings.Indent = true;
			settings.CloseOutput = false;
			using (XmlWriter w = XmlWriter.Create(stream, settings))
			{
				w.WriteStartDocument();
				w.WriteStartElement("DockPanel");
				w.WriteAttributeString("FormatVersion", LayoutFormatVersion);
				WriteDouble(w, "DockLeftPortion", dockLeftPortion);
				WriteDouble(w, "DockRightPortion", dockRightPortion);
				WriteDouble(w, "DockTopPortion", dockTopPortion);
				WriteDouble(w, "DockBottomPortion", dockBottomPortion);
				w.WriteAttributeString("ActiveDocument", contents.IndexOf(activeDocument).ToString(CultureInfo.InvariantCulture));

				w.WriteStartElement("Contents");
				for (int i = 0; i < contents.Count; i++)
				{
					w.WriteStartElement("Content");
					w.WriteAttributeString("ID", i.ToString(CultureInfo.InvariantCulture));
					// The library writes the content's PersistString here, which is what
					// GetPersistString returns; a content can override that to carry its own data.
					// This stub always writes the type's full name, so every content of one type
					// is saved with the same string.
					w.WriteAttributeString("PersistString", contents[i].GetType().ToString());
					w.WriteAttributeString("IsHidden", contents[i].DockHandler.IsHidden.ToString());
					w.WriteEndElement();
				}
				w.WriteEndElement();

				foreach (DockState state in AreaOrder)
				{
					LayoutNode root;
					if (!areas.TryGetValue(state, out root) || root == null)
						continue;
					w.WriteStartElement("Area");
					w.WriteAttributeString("DockState", state.ToString());
					WriteNode(w, root);
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndDocument();
			}
		}

		private void WriteNode(XmlWriter w, LayoutNode node)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
			{
				w.WriteStartElement("Pane");
				w.WriteAttributeString("ActiveContent", contents.IndexOf(p.Pane.ActiveContent).ToString(CultureInfo.InvariantCulture));
				foreach (DockContent c in p.Pane.Contents)
				{
					w.WriteStartElement("Content");
					w.WriteAttributeString("ID", contents.IndexOf(c).ToString(CultureInfo.InvariantCulture));
					w.WriteEndElement();
				}
				w.WriteEndElement();
				return;
			}
			SplitNode s = (SplitNode)node;
			w.WriteStartElement("Split");
			w.WriteAttributeString("Vertical", s.Vertical.ToString());
			WriteDouble(w, "FirstShare", s.FirstShare);
			WriteNode(w, s.First);
			WriteNode(w, s.Second);
			w.WriteEndElement();
		}

		private static void WriteDouble(XmlWriter w, string name, double value)
		{
			w.WriteAttributeString(name, value.ToString("R", CultureInfo.InvariantCulture));
		}

		/// <summary>Replaces the panel's layout with the one saved in the stream. Contents the callback does not
		/// give (null) are left out, and so are panes left empty. A malformed layout throws before anything
		/// changes.</summary>
		public void LoadFromXml(Stream stream, DeserializeDockContent deserializeContent)
		{
			string text;
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
				text = reader.ReadToEnd();
			// A buffer taken whole from a MemoryStream may carry zero bytes after the document.
			text = text.TrimEnd('\0', '\uFFFD');
			XElement root = XDocument.Parse(text).Root;
			if (root.Name != "DockPanel" || (string)root.Attribute("FormatVersion") != LayoutFormatVersion)
				throw new FormatException("The stream holds no dock layout of format " + LayoutFormatVersion + ".");

			double left = ReadDouble(root, "DockLeftPortion");
			double right = ReadDouble(root, "DockRightPortion");
			double top = ReadDouble(root, "DockTopPortion");
			double bottom = ReadDouble(root, "DockBottomPortion");
			int activeId = ReadInt(root, "ActiveDocument");

			Dictionary<int, DockContent> byId = new Dictionary<int, DockContent>();
			HashSet<DockContent> hidden = new HashSet<DockContent>();
			XElement list = root.Element("Contents");
			if (list == null)
				throw new FormatException("The dock layout has no Contents.");
			foreach (XElement e in list.Elements("Content"))
			{
				int id = ReadInt(e, "ID");
				string persistString = (string)e.Attribute("PersistString");
				if (persistString == null)
					throw new FormatException("A saved content has no PersistString.");
				bool isHidden = ReadBool(e, "IsHidden");
				IDockContent found = deserializeContent(persistString);
				DockContent content = found == null ? null : found.DockHandler.Content;
				if (content == null || byId.ContainsValue(content))
					continue;
				byId[id] = content;
				if (isHidden)
					hidden.Add(content);
			}

			Dictionary<DockState, LayoutNode> loaded = new Dictionary<DockState, LayoutNode>();
			HashSet<DockContent> placed = new HashSet<DockContent>();
			foreach (XElement e in root.Elements("Area"))
			{
				DockState state;
				if (!Enum.TryParse((string)e.Attribute("DockState"), out state) || Array.IndexOf(AreaOrder, state) < 0 || loaded.ContainsKey(state))
					throw new FormatException("Bad dock area '" + (string)e.Attribute("DockState") + "'.");
				XElement first = e.Elements().FirstOrDefault();
				LayoutNode node = first == null ? null : ReadNode(first, byId, placed);
				if (node != null)
					loaded[state] = node;
			}

			// Contents already in the panel are removed before the loaded layout is installed. The
			// library instead refuses to load into a panel that still holds contents.
			foreach (DockContent c in contents.ToArray())
				RemoveContent(c);
			areas.Clear();
			dockLeftPortion = left;
			dockRightPortion = right;
			dockTopPortion = top;
			dockBottomPortion = bottom;
			foreach (KeyValuePair<DockState, LayoutNode> area in loaded)
			{
				InstallTree(area.Value, area.Key);
				areas[area.Key] = area.Value;
			}
			foreach (DockContent c in hidden)
				if (c.DockHandler.Panel == this)
				{
					c.DockHandler.IsHidden = true;
					c.Visible = false;
				}
			DockContent active;
			activeDocument = byId.TryGetValue(activeId, out active) && active.DockHandler.Panel == this &&
				active.DockHandler.DockState == DockState.Document && !active.DockHandler.IsHidden
				? active : NextDocument();
			PerformDockLayout();
		}

		private static LayoutNode ReadNode(XElement e, Dictionary<int, DockContent> byId, HashSet<DockContent> placed)
		{
			if (e.Name == "Pane")
			{
				List<DockContent> paneContents = new List<DockContent>();
				foreach (XElement c in e.Elements("Content"))
				{
					DockContent content;
					if (byId.TryGetValue(ReadInt(c, "ID"), out content) && placed.Add(content))
						paneContents.Add(content);
				}
				if (paneContents.Count == 0)
					return null;
				PaneNode p = new PaneNode(null);
				p.SavedContents = paneContents;
				DockContent active;
				p.SavedActive = byId.TryGetValue(ReadInt(e, "ActiveContent"), out active) ? active : null;
				return p;
			}
			if (e.Name == "Split")
			{
				XElement[] parts = e.Elements().ToArray();
				if (parts.Length != 2)
					throw new FormatException("A split holds two parts.");
				bool vertical = ReadBool(e, "Vertical");
				double share = ReadDouble(e, "FirstShare");
				LayoutNode first = ReadNode(parts[0], byId, placed);
				LayoutNode second = ReadNode(parts[1], byId, placed);
				if (first == null)
					return second;
				if (second == null)
					return first;
				SplitNode s = new SplitNode();
				s.Vertical = vertical;
				s.FirstShare = share;
				s.First = first;
				s.Second = second;
				return s;
			}
			throw new FormatException("Unknown dock layout element '" + e.Name + "'.");
		}

		private void InstallTree(LayoutNode node, DockState state)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
			{
				p.Pane = CreatePane(state);
				foreach (DockContent c in p.SavedContents)
				{
					DockPanel other = c.DockHandler.Panel;
					if (other != null && other != this)
						other.RemoveContent(c);
					AttachToPane(c, p.Pane);
				}
				p.Pane.ActiveContent = p.SavedContents.Contains(p.SavedActive) ? p.SavedActive : p.SavedContents[0];
				p.SavedContents = null;
				p.SavedActive = null;
				return;
			}
			SplitNode s = (SplitNode)node;
			InstallTree(s.First, state);
			InstallTree(s.Second, state);
		}

		private static string ReadAttribute(XElement e, string name)
		{
			string value = (string)e.Attribute(name);
			if (value == null)
				throw new FormatException("Missing attribute " + name + " on " + e.Name + ".");
			return value;
		}

		private static double ReadDouble(XElement e, string name)
		{
			return double.Parse(ReadAttribute(e, name), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static int ReadInt(XElement e, string name)
		{
			return int.Parse(ReadAttribute(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		private static bool ReadBool(XElement e, string name)
		{
			return bool.Parse(ReadAttribute(e, name));
		}
	}
}
