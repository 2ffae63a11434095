// Stand-in for RibbonLib's Ribbon control (the Windows UI ribbon): a ToolStrip built from the program's plain ribbon markup, one item per command id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace RibbonLib
{
	/// <summary>
	/// The markup named by ResourceName is an XML resource of the form's assembly: Group, Menu and
	/// Button elements with Id and Label, an optional Modes list of application modes, and
	/// ContextPopup elements listing the ids a popup shows.
	/// </summary>
	public class Ribbon : Control
	{
		private readonly ToolStrip toolStrip;
		private readonly Dictionary<uint, ToolStripItem> items = new Dictionary<uint, ToolStripItem>();
		private readonly Dictionary<uint, List<uint>> popups = new Dictionary<uint, List<uint>>();
		private bool loaded;
		private byte[] modes = { 0 };

		public Ribbon()
		{
			toolStrip = new ToolStrip
			{
				Dock = DockStyle.Top,
				GripStyle = ToolStripGripStyle.Hidden,
				LayoutStyle = ToolStripLayoutStyle.Flow,
				AutoSize = true
			};
			toolStrip.SizeChanged += (sender, e) => Height = toolStrip.Height;
			Controls.Add(toolStrip);
			Dock = DockStyle.Top;
			Height = toolStrip.Height;
		}

		public bool Minimized { get; set; }

		public string ResourceName { get; set; }

		public string ShortcutTableResourceName { get; set; }

		/// <summary>The tool strip that stands for the ribbon.</summary>
		public ToolStrip ToolStrip => toolStrip;

		/// <summary>The item for a command id, created from the markup on first use; an id the markup
		/// lacks gets a plain button of its own.</summary>
		public ToolStripItem GetItem(uint commandId)
		{
			EnsureLoaded();
			if (!items.TryGetValue(commandId, out var item))
			{
				item = new ToolStripButton("Command " + commandId) { DisplayStyle = ToolStripItemDisplayStyle.Text };
				toolStrip.Items.Add(item);
				items.Add(commandId, item);
			}
			return item;
		}

		/// <summary>Shows the items whose modes include one of the given application modes.</summary>
		public void SetModes(params byte[] modes)
		{
			this.modes = modes ?? new byte[0];
			EnsureLoaded();
			foreach (var item in items.Values)
			{
				ApplyModes(item);
			}
		}

		public void ShowContextPopup(uint contextPopupId, int x, int y)
		{
			EnsureLoaded();
			if (!popups.TryGetValue(contextPopupId, out var ids))
			{
				return;
			}

			var menu = new ContextMenuStrip();
			foreach (var id in ids)
			{
				var source = GetItem(id);
				if (!source.Available)
				{
					continue;
				}
				var entry = new ToolStripMenuItem(source.Text) { Enabled = source.Enabled };
				entry.Click += (sender, e) => source.PerformClick();
				menu.Items.Add(entry);
			}
			menu.Closed += (sender, e) => BeginInvoke((MethodInvoker)menu.Dispose);
			menu.Show(x, y);
		}

		public void LoadSettingsFromStream(Stream stream)
		{
			var root = XDocument.Load(stream).Root;
			Minimized = (bool?)root.Attribute("Minimized") ?? false;
		}

		public void SaveSettingsToStream(Stream stream)
		{
			new XDocument(new XElement("RibbonSettings", new XAttribute("Minimized", Minimized))).Save(stream);
		}

		private void EnsureLoaded()
		{
			if (loaded || string.IsNullOrEmpty(ResourceName))
			{
				return;
			}
			loaded = true;

			var stream = FindMarkup();
			if (stream == null)
			{
				return;
			}

			using (stream)
			{
				var root = XDocument.Load(stream).Root;
				toolStrip.SuspendLayout();
				foreach (var group in root.Elements("Group"))
				{
					if (toolStrip.Items.Count > 0)
					{
						toolStrip.Items.Add(new ToolStripSeparator());
					}
					foreach (var element in group.Elements())
					{
						toolStrip.Items.Add(CreateItem(element, group, true));
					}
				}
				foreach (var popup in root.Elements("ContextPopup"))
				{
					popups[(uint)popup.Attribute("Id")] = popup.Elements().Select(x => (uint)x.Attribute("Id")).ToList();
				}
				toolStrip.ResumeLayout();
			}
		}

		private ToolStripItem CreateItem(XElement element, XElement group, bool topLevel)
		{
			var label = (string)element.Attribute("Label");
			ToolStripItem item;
			if (element.Name == "Menu")
			{
				var children = element.Elements().Select(x => CreateItem(x, group, false)).ToArray();
				if (topLevel)
				{
					var button = new ToolStripDropDownButton(label);
					button.DropDownItems.AddRange(children);
					item = button;
				}
				else
				{
					var menuItem = new ToolStripMenuItem(label);
					menuItem.DropDownItems.AddRange(children);
					item = menuItem;
				}
			}
			else
			{
				item = topLevel ? (ToolStripItem)new ToolStripButton(label) : new ToolStripMenuItem(label);
			}
			item.DisplayStyle = ToolStripItemDisplayStyle.Text;
			item.Tag = ParseModes((string)element.Attribute("Modes") ?? (string)group.Attribute("Modes"));
			items[(uint)element.Attribute("Id")] = item;
			ApplyModes(item);
			return item;
		}

		private static byte[] ParseModes(string value)
		{
			return value?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
		}

		private void ApplyModes(ToolStripItem item)
		{
			if (item.Tag is byte[] itemModes)
			{
				item.Available = itemModes.Intersect(modes).Any();
			}
		}

		private Stream FindMarkup()
		{
			var form = FindForm();
			var candidates = new[] { form?.GetType().Assembly, Assembly.GetEntryAssembly() }
				.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic));
			foreach (var assembly in candidates.Where(x => x != null))
			{
				var stream = assembly.GetManifestResourceStream(ResourceName);
				if (stream != null)
				{
					return stream;
				}
			}
			return null;
		}
	}
}
