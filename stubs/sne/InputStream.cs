// Stand-in for sne's InputStream: reads values from a received byte buffer in the layout of ByteStream.cs.
using System;
using System.IO;
using System.Text;

namespace sne
{
	public class InputStream : ByteStream
	{
		private BinaryReader _reader;

		public InputStream()
		{
			reset(new byte[0]);
		}

		/// <summary>
		/// Starts reading the given buffer from its beginning.
		/// </summary>
		public void reset(byte[] data)
		{
			_reader = new BinaryReader(new MemoryStream(data, false), Encoding.UTF8);
		}

		public override bool isInput()
		{
			return true;
		}

		public bool readBool()
		{
			return _reader.ReadByte() != 0;
		}

		public byte readByte()
		{
			return _reader.ReadByte();
		}

		public sbyte readSByte()
		{
			return _reader.ReadSByte();
		}

		public short readInt16()
		{
			return _reader.ReadInt16();
		}

		public ushort readUInt16()
		{
			return _reader.ReadUInt16();
		}

		public int readInt32()
		{
			return _reader.ReadInt32();
		}

		public uint readUInt32()
		{
			return _reader.ReadUInt32();
		}

		public long readInt64()
		{
			return _reader.ReadInt64();
		}

		public ulong readUInt64()
		{
			return _reader.ReadUInt64();
		}

		public float readSingle()
		{
			return _reader.ReadSingle();
		}

		public string readString()
		{
			int length = _reader.ReadInt32();
			if (length < 0)
			{
				return null;
			}
			byte[] bytes = _reader.ReadBytes(length);
			if (bytes.Length != length)
			{
				throw new EndOfStreamException();
			}
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
