using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TalraRo.CloudXplorer.Mount.Cab
{
	/// <summary>One file of a cabinet.</summary>
	public class CabEntry
	{
		internal CabEntry(string fileName, long length, DateTime lastModified, int folder, long folderOffset)
		{
			FileName = fileName;
			Length = length;
			LastModified = lastModified;
			Folder = folder;
			FolderOffset = folderOffset;
		}

		/// <summary>The path inside the cabinet, with backslashes.</summary>
		public string FileName { get; }

		public long Length { get; }

		public DateTime LastModified { get; }

		internal int Folder { get; }

		internal long FolderOffset { get; }
	}

	/// <summary>
	/// Reads a Microsoft cabinet (.cab) from a seekable stream: its file list, and the content of a
	/// file from stored or MSZIP folders.
	/// </summary>
	public class CabArchive
	{
		private readonly Stream stream;
		private readonly List<Folder> folders = new List<Folder>();
		private readonly int dataReserve;

		public CabArchive(Stream stream)
		{
			this.stream = stream;
			var reader = new BinaryReader(stream);
			stream.Position = 0;
			if (reader.ReadUInt32() != 0x4643534D)
			{
				throw new InvalidDataException("Not a cabinet file.");
			}
			reader.ReadBytes(12);
			var filesOffset = reader.ReadUInt32();
			reader.ReadBytes(6);
			int folderCount = reader.ReadUInt16();
			int fileCount = reader.ReadUInt16();
			int flags = reader.ReadUInt16();
			reader.ReadBytes(4);
			var folderReserve = 0;
			if ((flags & 4) != 0)
			{
				int headerReserve = reader.ReadUInt16();
				folderReserve = reader.ReadByte();
				dataReserve = reader.ReadByte();
				reader.ReadBytes(headerReserve);
			}
			for (var i = 0; i < folderCount; i++)
			{
				folders.Add(new Folder { DataOffset = reader.ReadUInt32(), DataCount = reader.ReadUInt16(), Compression = reader.ReadUInt16() & 0xF });
				reader.ReadBytes(folderReserve);
			}

			stream.Position = filesOffset;
			var entries = new List<CabEntry>();
			for (var i = 0; i < fileCount; i++)
			{
				var length = reader.ReadUInt32();
				var offset = reader.ReadUInt32();
				int folder = reader.ReadUInt16();
				int date = reader.ReadUInt16();
				int time = reader.ReadUInt16();
				int attributes = reader.ReadUInt16();
				var name = new List<byte>();
				for (byte b; (b = reader.ReadByte()) != 0;)
				{
					name.Add(b);
				}
				// Bit 0x80: the name is UTF-8; else the code page of the maker, read here as Latin-1.
				var fileName = ((attributes & 0x80) != 0 ? Encoding.UTF8 : Encoding.GetEncoding(28591)).GetString(name.ToArray());
				entries.Add(new CabEntry(fileName, length, ToDateTime(date, time), folder, offset));
			}
			Entries = entries;
		}

		public IList<CabEntry> Entries { get; }

		/// <summary>Writes the content of the file named name (as in CabEntry.FileName) to target.</summary>
		public void Extract(string name, Stream target)
		{
			var entry = Entries.FirstOrDefault(e => e.FileName == name) ?? throw new FileNotFoundException(name);
			var folder = folders[entry.Folder];
			var inflater = folder.Compression == 1 ? new Inflater() : null;
			if (folder.Compression > 1)
			{
				throw new NotSupportedException("Only stored and MSZIP cabinets are read.");
			}

			var reader = new BinaryReader(stream);
			var position = folder.DataOffset;
			long done = 0;
			for (var i = 0; i < folder.DataCount && done < entry.FolderOffset + entry.Length; i++)
			{
				stream.Position = position;
				reader.ReadUInt32();
				int packed = reader.ReadUInt16();
				int unpacked = reader.ReadUInt16();
				reader.ReadBytes(dataReserve);
				var data = reader.ReadBytes(packed);
				position = stream.Position;

				byte[] block;
				if (inflater == null)
				{
					block = data;
				}
				else
				{
					if (data.Length < 2 || data[0] != 'C' || data[1] != 'K')
					{
						throw new InvalidDataException("Bad MSZIP block.");
					}
					block = inflater.Inflate(data, 2, unpacked);
				}

				// The part of this block that belongs to the entry.
				var from = Math.Max(entry.FolderOffset - done, 0);
				var to = Math.Min(entry.FolderOffset + entry.Length - done, block.Length);
				if (to > from)
				{
					target.Write(block, (int)from, (int)(to - from));
				}
				done += block.Length;
			}
		}

		private static DateTime ToDateTime(int date, int time)
		{
			try
			{
				return new DateTime(1980 + (date >> 9), (date >> 5) & 0xF, date & 0x1F, time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
			}
			catch (ArgumentOutOfRangeException)
			{
				return DateTime.MinValue;
			}
		}

		private class Folder
		{
			public long DataOffset;
			public int DataCount;
			public int Compression;
		}

		/// <summary>
		/// Inflates the deflate blocks of MSZIP: each CFDATA block ends the stream, but back
		/// references may reach into the 32 KB already inflated before it.
		/// </summary>
		private class Inflater
		{
			private static readonly int[] LengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };
			private static readonly int[] LengthExtra = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };
			private static readonly int[] DistanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
			private static readonly int[] DistanceExtra = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };
			private static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

			private readonly byte[] window = new byte[32768];
			private int windowPosition;
			private byte[] input;
			private int inputPosition;
			private int bitBuffer;
			private int bitCount;

			public byte[] Inflate(byte[] data, int offset, int expected)
			{
				input = data;
				inputPosition = offset;
				bitBuffer = 0;
				bitCount = 0;
				var output = new MemoryStream(expected);
				bool last;
				do
				{
					last = Bits(1) == 1;
					var type = Bits(2);
					if (type == 0)
					{
						bitBuffer = 0;
						bitCount = 0;
						int length = input[inputPosition] | (input[inputPosition + 1] << 8);
						inputPosition += 4;
						for (var i = 0; i < length; i++)
						{
							Put(output, input[inputPosition++]);
						}
					}
					else if (type == 1)
					{
						var lengths = new int[288];
						for (var i = 0; i < 288; i++)
						{
							lengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
						}
						Codes(output, new Huffman(lengths, 288), new Huffman(Enumerable.Repeat(5, 30).ToArray(), 30));
					}
					else if (type == 2)
					{
						int literals = Bits(5) + 257, distances = Bits(5) + 1, codeLengths = Bits(4) + 4;
						var lengthLengths = new int[19];
						for (var i = 0; i < codeLengths; i++)
						{
							lengthLengths[CodeLengthOrder[i]] = Bits(3);
						}
						var lengthCode = new Huffman(lengthLengths, 19);
						var lengths = new int[literals + distances];
						for (var i = 0; i < lengths.Length;)
						{
							var symbol = lengthCode.Decode(this);
							if (symbol < 16)
							{
								lengths[i++] = symbol;
							}
							else
							{
								var repeat = symbol == 16 ? 3 + Bits(2) : symbol == 17 ? 3 + Bits(3) : 11 + Bits(7);
								var value = symbol == 16 ? lengths[i - 1] : 0;
								while (repeat-- > 0)
								{
									lengths[i++] = value;
								}
							}
						}
						Codes(output, new Huffman(lengths.Take(literals).ToArray(), literals), new Huffman(lengths.Skip(literals).ToArray(), distances));
					}
					else
					{
						throw new InvalidDataException("Bad deflate block.");
					}
				}
				while (!last);
				return output.ToArray();
			}

			private void Codes(MemoryStream output, Huffman literals, Huffman distances)
			{
				for (int symbol; (symbol = literals.Decode(this)) != 256;)
				{
					if (symbol < 256)
					{
						Put(output, (byte)symbol);
						continue;
					}
					symbol -= 257;
					var length = LengthBase[symbol] + Bits(LengthExtra[symbol]);
					var code = distances.Decode(this);
					var distance = DistanceBase[code] + Bits(DistanceExtra[code]);
					while (length-- > 0)
					{
						Put(output, window[(windowPosition - distance) & 0x7FFF]);
					}
				}
			}

			private void Put(MemoryStream output, byte value)
			{
				output.WriteByte(value);
				window[windowPosition] = value;
				windowPosition = (windowPosition + 1) & 0x7FFF;
			}

			internal int Bits(int count)
			{
				while (bitCount < count)
				{
					bitBuffer |= input[inputPosition++] << bitCount;
					bitCount += 8;
				}
				var value = bitBuffer & ((1 << count) - 1);
				bitBuffer >>= count;
				bitCount -= count;
				return value;
			}

			/// <summary>A canonical Huffman code, decoded bit by bit.</summary>
			private class Huffman
			{
				private readonly int[] counts = new int[16];
				private readonly int[] symbols;

				public Huffman(int[] lengths, int n)
				{
					symbols = new int[n];
					foreach (var length in lengths)
					{
						counts[length]++;
					}
					counts[0] = 0;
					var offsets = new int[16];
					for (var i = 1; i < 16; i++)
					{
						offsets[i] = offsets[i - 1] + counts[i - 1];
					}
					for (var symbol = 0; symbol < lengths.Length; symbol++)
					{
						if (lengths[symbol] != 0)
						{
							symbols[offsets[lengths[symbol]]++] = symbol;
						}
					}
				}

				public int Decode(Inflater inflater)
				{
					int code = 0, first = 0, index = 0;
					for (var length = 1; length < 16; length++)
					{
						code |= inflater.Bits(1);
						var count = counts[length];
						if (code - first < count)
						{
							return symbols[index + code - first];
						}
						index += count;
						first = (first + count) << 1;
						code <<= 1;
					}
					throw new InvalidDataException("Bad Huffman code.");
				}
			}
		}
	}
}
