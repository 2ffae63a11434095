// Stand-in for the Be.Windows.Forms hex viewer: byte providers over memory or a file, shown as a hex dump with offsets and text in a read-only text box.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
	public interface IByteProvider
	{
		long Length { get; }
		byte ReadByte(long index);
	}

	public class DynamicByteProvider : IByteProvider
	{
		private readonly byte[] data;

		public DynamicByteProvider(byte[] data) { this.data = data ?? new byte[0]; }

		public long Length { get { return data.Length; } }

		public byte ReadByte(long index) { return data[index]; }
	}

	public class DynamicFileByteProvider : IByteProvider, IDisposable
	{
		private readonly FileStream stream;

		public DynamicFileByteProvider(string fileName, bool readOnly)
		{
			stream = new FileStream(fileName, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite);
		}

		public long Length { get { return stream.Length; } }

		public byte ReadByte(long index)
		{
			stream.Position = index;
			return (byte)stream.ReadByte();
		}

		public void Dispose() { stream.Dispose(); }
	}

	public class HexBox : TextBox
	{
		private const int BytesPerLine = 16;
		private IByteProvider byteProvider;

		public HexBox()
		{
			Multiline = true;
			ScrollBars = ScrollBars.Vertical;
			WordWrap = false;
		}

		public Color BackColorDisabled { get; set; }
		public Color LineInfoForeColor { get; set; }
		public bool LineInfoVisible { get; set; }
		public Color SelectionBackColor { get; set; }
		public Color SelectionForeColor { get; set; }
		public Color ShadowSelectionColor { get; set; }
		public bool StringViewVisible { get; set; } = true;
		public bool UseFixedBytesPerLine { get; set; }
		public bool VScrollBarVisible { get; set; }

		public IByteProvider ByteProvider
		{
			get { return byteProvider; }
			set
			{
				(byteProvider as IDisposable)?.Dispose();
				byteProvider = value;
				Text = Dump(value);
			}
		}

		private string Dump(IByteProvider provider)
		{
			if (provider == null) return string.Empty;
			var text = new StringBuilder();
			for (long line = 0; line < provider.Length; line += BytesPerLine)
			{
				var chars = new StringBuilder();
				if (LineInfoVisible) text.Append(line.ToString("X8")).Append("  ");
				for (long i = line; i < line + BytesPerLine; i++)
				{
					if (i < provider.Length)
					{
						var b = provider.ReadByte(i);
						text.Append(b.ToString("X2")).Append(' ');
						chars.Append(b >= 32 && b < 127 ? (char)b : '.');
					}
					else text.Append("   ");
				}
				if (StringViewVisible) text.Append(' ').Append(chars);
				text.Append("\r\n");
			}
			return text.ToString();
		}
	}
}
