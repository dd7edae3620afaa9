using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Castle
{
	/// <summary>
	/// Writes window data as a &lt;castleUiLayout&gt; document that cuiLayoutReader_XML reads back
	/// into the same data: each window a &lt;wdt type name&gt; holding its &lt;wdt-attr key&gt;
	/// values, its &lt;wdt-styler type name&gt; nodes and its child wdt. References are written
	/// out in full (as their dereferenced data), so the file needs no other layout.
	/// </summary>
	public class cuiLayoutWriter_XML : cuiLayoutWriter
	{
		protected List<cuiWindowDataType> windows = new List<cuiWindowDataType>();

		public cuiLayoutWriter_XML()
		{
		}

		/// <summary>
		/// Each write replaces what the writer held.
		/// </summary>
		public void write(cuiWindowDataType topWindow)
		{
			write(new List<cuiWindowDataType> { topWindow });
		}

		public void write(List<cuiWindowDataType> windows)
		{
			this.windows = new List<cuiWindowDataType>();
			foreach (cuiWindowDataType wdt in windows)
			{
				if (wdt != null) this.windows.Add(wdt);
			}
		}

		public void write(List<cuiWindow> windows)
		{
			List<cuiWindowDataType> data = new List<cuiWindowDataType>();
			foreach (cuiWindow window in windows)
			{
				if (window != null) data.Add(window.getWindowData());
			}
			write(data);
		}

		/// <summary>
		/// Writes the layout to the file, making its folder when missing.
		/// </summary>
		public void saveToPath(string path)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.NewLineHandling = NewLineHandling.Entitize;
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter writer = XmlWriter.Create(path, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("castleUiLayout");
				foreach (cuiWindowDataType wdt in windows)
				{
					writeWDT(writer, wdt.getDereferenceDataType());
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		protected void writeWDT(XmlWriter writer, cuiWindowDataType wdt)
		{
			writer.WriteStartElement("wdt");
			if (!string.IsNullOrEmpty(wdt.Type)) writer.WriteAttributeString("type", wdt.Type);
			if (!string.IsNullOrEmpty(wdt.Name)) writer.WriteAttributeString("name", wdt.Name);
			foreach (cuiAttributePair attr in wdt.attributes)
			{
				writeAttr(writer, attr);
			}
			foreach (cuiStylerDataType styler in wdt.stylers)
			{
				writer.WriteStartElement("wdt-styler");
				writer.WriteAttributeString("type", styler.type);
				if (styler.name != null) writer.WriteAttributeString("name", styler.name);
				foreach (cuiAttributePair attr in styler.attributes)
				{
					writeAttr(writer, attr);
				}
				writer.WriteEndElement();
			}
			foreach (cuiWindowDataType child in wdt.children)
			{
				writeWDT(writer, child);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// The key comes first: the reader takes a styler attribute's key by position. A value of
		/// spaces only is marked to keep its spaces.
		/// </summary>
		protected void writeAttr(XmlWriter writer, cuiAttributePair attr)
		{
			writer.WriteStartElement("wdt-attr");
			writer.WriteAttributeString("key", attr.Key);
			string value = attr.Value ?? string.Empty;
			if (value.Length > 0 && value.Trim().Length == 0)
			{
				writer.WriteAttributeString("xml", "space", null, "preserve");
			}
			writer.WriteString(value);
			writer.WriteEndElement();
		}
	}
}
