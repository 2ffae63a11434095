/*
 * Saves and restores the layout of a rebar's bands as XML. A RebarState holds a locked flag and a
 * BandStateCollection of BandState entries; each entry carries text, color, bounds, visibility,
 * text options, a chevron flag and its own collection of tool strip entries. FromFile and
 * FromXmlString wrap their source in an XmlTextReader with DTDs prohibited, move it to the root
 * element and hand it on to ProcessReader, which rebuilds the entries with lenient attribute
 * helpers that fall back to defaults. WriteTo and ToXmlString emit the element and attribute names
 * that ProcessReader reads, but they skip any band or tool strip whose text is empty, so those
 * entries do not survive a save and reload.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;

namespace Skybound.Rebar {
	/// <summary>
	/// Contains state information for a rebar.
	/// </summary>
	public class RebarState {
		/// <summary>
		/// Stores information about a single band.
		/// </summary>
		internal sealed class BandState {
			/// <summary>
			/// Text identifies the band: the string indexer looks bands up by it, and WriteTo only
			/// writes bands whose text is non-empty.
			/// </summary>
			private string text;
			/// <summary>
			/// The color is kept as a plain int; it is written with ToString and read back through
			/// ParseInt.
			/// </summary>
			private int foreColor;
			private Rectangle bounds;
			private bool visible;
			private RebarTextOptions options;
			private bool showChevron;
			/// <summary>
			/// Created once per band and exposed only through a getter, so callers fill it through
			/// the collection's internal Add rather than replacing it.
			/// </summary>
			private BandToolStripStateCollection toolStrip = new BandToolStripStateCollection();

			internal BandState(string text, int foreColor, Rectangle bounds, bool visible, RebarTextOptions options, bool showChevron) {
				this.text = text;
				this.foreColor = foreColor;
				this.bounds = bounds;
				this.visible = visible;
				this.options = options;
				this.showChevron = showChevron;
			}

			public string Text { get { return text; } set { text = value; } }

			public int ForeColor { get { return foreColor; } set { foreColor = value; } }

			public Rectangle Bounds { get { return bounds; } set { bounds = value; } }

			public bool Visible { get { return visible; } set { visible = value; } }

			public RebarTextOptions Options { get { return options; } set { options = value; } }

			public bool ShowChevron { get { return showChevron; } set { showChevron = value; } }

			public BandToolStripStateCollection ToolStrip { get { return toolStrip; } }

		}

		/// <summary>
		/// Stores information about a single band's tool strip.
		/// </summary>
		internal sealed class BandToolStripState {
			private string text;
			private bool visible;

			internal BandToolStripState(string text, bool visible) {
				this.text = text;
				this.visible = visible;
			}

			public string Text { get { return text; } set { text = value; } }

			public bool Visible { get { return visible; } set { visible = value; } }
		}

		/// <summary>
		/// Represents a collection of BandToolStripState objects.
		/// </summary>
		[DefaultMember("Item")]
		internal sealed class BandToolStripStateCollection : System.Collections.ReadOnlyCollectionBase {
			/// <summary>
			/// Deriving from ReadOnlyCollectionBase keeps the public surface read-only; only code
			/// in this assembly can add, insert, replace or remove items.
			/// </summary>
			internal BandToolStripStateCollection() {}

			internal BandToolStripStateCollection(BandToolStripState[] stringArray) {
				this.InnerList.AddRange(stringArray);
			}

			internal BandToolStripStateCollection(BandToolStripStateCollection stringCollection) {
				this.InnerList.AddRange(stringCollection);
			}

			internal void AddRange(BandToolStripState[] value) {
				for (int i=0; i<value.Length; i++) {
					this.InnerList.Add(value[i]);
				}
			}

			internal void AddRange(BandToolStripStateCollection value) {
				for(int i=0; i<value.Count; i++) {
					this.InnerList.Add(value[i]);
				}
			}

			internal void Add(BandToolStripState value) {
				this.InnerList.Add(value);
			}

			public bool Contains(BandToolStripState value) {
				return this.InnerList.Contains(value);
			}

			/// <summary>
			/// This matches by Text with an ordinal == comparison and returns the first hit, or -1
			/// when no tool strip has that text.
			/// </summary>
			public int IndexOf(string text) {
				for (int i=0; i<this.Count; i++) {
					if (this[i].Text == text) {
						return i;
					}
				}
				return -1;
			}

			internal void Insert(int index, BandToolStripState value) {
				this.InnerList.Insert(index, value);
			}

			public new BandToolStripState this[int index] {
				get { return ((BandToolStripState) (this.InnerList[index])); }
				internal set { this.InnerList[index] = value; }
			}

			internal void Remove(BandToolStripState value) {
				this.InnerList.Remove(value);
			}
		}

		/// <summary>
		/// Represents a collection of BandState objects.
		/// </summary>
		[DefaultMember("Item")]
		internal sealed class BandStateCollection : System.Collections.ReadOnlyCollectionBase {
			internal BandStateCollection() {}

			internal BandStateCollection(BandState[] stringArray) {
				this.InnerList.AddRange(stringArray);
			}

			internal BandStateCollection(BandStateCollection stringCollection) {
				this.InnerList.AddRange(stringCollection);
			}
			internal void AddRange(BandState[] value) {
				for (int i=0; i<value.Length; i++) {
					this.InnerList.Add(value[i]);
				}
			}

			internal void AddRange(BandStateCollection value) {
				for(int i=0; i<value.Count; i++) {
					this.InnerList.Add(value[i]);
				}
			}

			internal void Add(BandState value) {
				this.InnerList.Add(value);
			}

			public bool Contains(BandState value) {
				return this.InnerList.Contains(value);
			}

			/// <summary>
			/// Unlike the tool strip IndexOf, this one searches for the object itself rather than
			/// by text.
			/// </summary>
			public int IndexOf(BandState value) {
				return this.InnerList.IndexOf(value);
			}

			internal void Insert(int index, BandState value) {
				this.InnerList.Insert(index, value);
			}

			public new BandState this[int index] {
				get { return ((BandState) (this.InnerList[index])); }
				internal set { this.InnerList[index] = value; }
			}

			/// <summary>
			/// This is a linear scan that returns the first band whose Text equals the key, or null
			/// when none matches; bands with duplicate text hide the ones after them.
			/// </summary>
			public BandState this[string text] {
				get {
					foreach (BandState band in this) {
						if (band.Text == text) {
							return band;
						}
					}
					return null;
				}
			}

			internal void Remove(BandState value) {
				this.InnerList.Remove(value);
			}
		}

		/// <summary>
		/// False unless the loaded XML has a bands element with locked="True".
		/// </summary>
		private bool locked;
		private BandStateCollection bands = new BandStateCollection();

		internal RebarState() {}

		/// <summary>
		/// Loads the object from the specified file.
		/// </summary>
		/// <param name="filePath">The path to the source file.</param>
		/// <returns>A RebarState containing the source values.</returns>
		public static RebarState FromFile(string filePath) {
			RebarState obj = new RebarState();

			// The StreamReader owns the file handle and the using block closes it even if parsing
			// throws.
			using (StreamReader rdr = new StreamReader(filePath)) {
				XmlTextReader xtrdr = new XmlTextReader(rdr);
				// With no resolver and DTDs prohibited, external entities are never fetched, and a
				// document that contains a DTD throws an XmlException instead of loading.
				xtrdr.XmlResolver = null;
				xtrdr.DtdProcessing = DtdProcessing.Prohibit;
				// MoveToContent skips the XML declaration and whitespace so that the reader sits
				// on the root element that ProcessReader copies.
				xtrdr.MoveToContent();
				obj.ProcessReader(xtrdr);
				xtrdr.Close();
			}

			return obj;
		}

		/// <summary>
		/// Loads XML information from an XmlReader.
		/// </summary>
		/// <param name="reader">The source XmlReader.</param>
		/// <returns>A new RebarState object.</returns>
		public static RebarState FromXmlReader(XmlReader reader) {
			RebarState obj = new RebarState();
			// The reader should already be on the rebarState element, as the other two loaders
			// arrange with MoveToContent, because ProcessReader copies only the current node.
			obj.ProcessReader(reader);
			return obj;
		}

		/// <summary>
		/// Loads XML information from a string.
		/// </summary>
		/// <param name="xmlString">The source string.</param>
		/// <returns>A new RebarState object.</returns>
		public static RebarState FromXmlString(string xmlString) {
			using (StringReader rdr = new StringReader(xmlString)) {
				XmlTextReader xtrdr = new XmlTextReader(rdr);
				xtrdr.XmlResolver = null;
				xtrdr.DtdProcessing = DtdProcessing.Prohibit;
				xtrdr.MoveToContent();
				RebarState obj = RebarState.FromXmlReader(xtrdr);
				rdr.Close();

				return obj;
			}
		}

		private void ProcessReader(XmlReader reader) {
			XmlDocument xmlDoc = new XmlDocument();
			// ReadOuterXml returns the current element with all its children and moves the reader
			// past it, so the caller's reader is consumed up to the end of that element.
			xmlDoc.LoadXml(reader.ReadOuterXml());

			// The XPath is relative to the document, so only the bands child of a root element
			// named rebarState matches; otherwise Locked keeps its default of false.
			XmlNode rebarNode = xmlDoc.SelectSingleNode("rebarState/bands");
			if (rebarNode != null) {
				this.Locked = ParseBool(rebarNode, "locked");
			}

			// Unlike the query above, the leading // matches rebarState elements at any depth, and
			// each matching add element yields one band, in document order.
			XmlNodeList nodeList = xmlDoc.SelectNodes("//rebarState/bands/add");
			foreach (XmlNode bandNode in nodeList) {
				// A single bounds attribute is tried first through Rectangle's TypeConverter; when
				// it is missing or unparsable, the result is Rectangle.Empty and the four separate
				// attributes that WriteTo writes are used instead. A bounds value of "0, 0, 0, 0"
				// also equals Empty and falls through, and any missing component attribute then
				// reads as 0.
				Rectangle bounds = (Rectangle) GetAttribute(bandNode, "bounds", typeof(Rectangle), Rectangle.Empty);
				if (bounds == Rectangle.Empty) {
					bounds = new Rectangle(ParseInt(bandNode, "boundsX"),
						ParseInt(bandNode, "boundsY"),
						ParseInt(bandNode, "boundsWidth"),
						ParseInt(bandNode, "boundsHeight"));
				}

				// Missing attributes fall back to defaults: empty text, color 0, not visible,
				// NoText options and no chevron.
				BandState band = new BandState(
					ParseString(bandNode, "text"),
					ParseInt(bandNode, "foreColor"),
					bounds,
					ParseBool(bandNode, "visible"),
					(RebarTextOptions) GetAttribute(bandNode, "options", typeof(RebarTextOptions), RebarTextOptions.NoText),
					ParseBool(bandNode, "showChevron")
				);

				// Only direct children named toolStrip are read, and any other child node is
				// ignored.
				foreach (XmlNode chldNode in bandNode.ChildNodes) {
					if (chldNode.Name == "toolStrip") {
						band.ToolStrip.Add(new BandToolStripState(ParseString(chldNode, "text"), ParseBool(chldNode, "visible")));
					}
				}

				// Bands are appended without any duplicate check, so loading into the same state
				// again would stack entries; each loader therefore starts from a new RebarState.
				this.Bands.Add(band);
			}
		}

		private string ParseString(XmlNode node, string name) {
			if (node.Attributes.GetNamedItem(name) != null) {
				return node.Attributes.GetNamedItem(name).Value;
			}
			else {
				return string.Empty;
			}
		}

		/// <summary>
		/// A missing attribute and a value that fails to parse both return nullValue, so bad input
		/// never throws here. Enum names are parsed case-insensitively, so "notext" still loads,
		/// and other types use their TypeConverter, whose ConvertFromString applies the current
		/// culture.
		/// </summary>
		private object GetAttribute(XmlNode node, string name, Type type, object nullValue) {
			if (node.Attributes[name] == null) {
				return nullValue;
			}

			object obj;
			try {
				if (type.IsEnum) {
					obj = System.Enum.Parse(type, node.Attributes.GetNamedItem(name).Value, true);
				}
				else {
					TypeConverter converter = TypeDescriptor.GetConverter(type);
					obj = converter.ConvertFromString(node.Attributes.GetNamedItem(name).Value);
				}
			}
			catch (Exception) {
				obj = nullValue;
			}

			return obj;
		}

		/// <summary>
		/// NumberStyles.Integer allows a sign and surrounding whitespace but no decimal point, so
		/// "-12" gives -12, while "3.5", an empty string or a missing attribute all give 0.
		/// </summary>
		private int ParseInt(XmlNode node, string name) {
			double i;
			if (node.Attributes[name] != null && (double.TryParse(
				node.Attributes[name].Value,
				NumberStyles.Integer,
				CultureInfo.CurrentCulture.NumberFormat,
				out i))) {
				return (int) i;
			}
			else {
				return 0;
			}
		}

		private bool ParseBool(XmlNode node, string name) {
			// The comparison is made after upper-casing, so "true", "True" and "TRUE" count as
			// true, and any other value, such as "1" or "yes", counts as false.
			return ((node.Attributes[name] != null) && (node.Attributes[name].Value.ToUpper() == "TRUE"));
		}


		/// <summary>
		/// Saves the current values to the specified file.
		/// </summary>
		/// <param name="filePath">The destination file path.</param>
		public void WriteTo(string filePath) {
			// The constructor creates the file or overwrites an existing one, and writes it as
			// UTF-8 with indentation.
			XmlTextWriter xtwtr = new XmlTextWriter(filePath, Encoding.UTF8);
			xtwtr.Formatting = Formatting.Indented;
			WriteTo(xtwtr);
			xtwtr.Close();
		}

		/// <summary>
		/// Saves the current values to the specified XmlWriter.
		/// </summary>
		/// <param name="writer">The destination XmlWriter.</param>
		public void WriteTo(XmlWriter writer) {
			writer.WriteStartElement("rebarState");

			writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");

			// create a <bands> element containing information about each band
			writer.WriteStartElement("bands");
			// Booleans are written as "True" or "False", which ParseBool reads back regardless of
			// case.
			writer.WriteAttributeString("locked", (this.Locked) ? "True" : "False");

			foreach (BandState band in this.Bands) {
				// Bands with empty text are left out entirely, together with their tool strips.
				if (band.Text.Length > 0) {
					writer.WriteStartElement("add");
					writer.WriteAttributeString("text", band.Text);
					// Bounds are written as four culture-formatted integers, which ParseInt reads
					// back with the current culture.
					writer.WriteAttributeString("boundsX", band.Bounds.X.ToString());
					writer.WriteAttributeString("boundsY", band.Bounds.Y.ToString());
					writer.WriteAttributeString("boundsWidth", band.Bounds.Width.ToString());
					writer.WriteAttributeString("boundsHeight", band.Bounds.Height.ToString());
					writer.WriteAttributeString("visible", (band.Visible) ? "True" : "False");
					writer.WriteAttributeString("foreColor", band.ForeColor.ToString());
					// The enum is written by name with ToString so that Enum.Parse in GetAttribute
					// can restore it.
					writer.WriteAttributeString("options", band.Options.ToString());
					writer.WriteAttributeString("showChevron", (band.ShowChevron) ? "True" : "False");
					foreach (BandToolStripState band2 in band.ToolStrip) {
						// Tool strips with empty text are dropped in the same way as bands.
						if (band2.Text.Length > 0) {
							writer.WriteStartElement("toolStrip");
							writer.WriteAttributeString("text", band2.Text);
							writer.WriteAttributeString("visible", (band2.Visible) ? "True" : "False");
							writer.WriteEndElement();
						}
					}
					writer.WriteEndElement();
				}
			}
			// The first call closes bands and the second closes the rebarState root, matching the
			// two start calls above.
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns the state values as XML in a string.
		/// </summary>
		/// <returns>A string containing XML.</returns>
		public string ToXmlString() {
			using (StringWriter wrtr = new StringWriter()) {
				// No formatting is set on this writer, so the XML comes out on a single line
				// without a declaration.
				XmlTextWriter xtwtr = new XmlTextWriter(wrtr);
				WriteTo(xtwtr);

				return wrtr.ToString();
			}
		}

		/// <summary>
		/// Set by ProcessReader from the bands element and written back as that element's locked
		/// attribute.
		/// </summary>
		internal bool Locked { get { return locked; } set { locked = value; } }

		internal BandStateCollection Bands { get { return bands; } }
	}
}
