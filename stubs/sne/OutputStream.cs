// Stand-in for sne's OutputStream: writes values into a growing byte buffer in the layout of ByteStream.cs.
using System.IO;
using System.Text;

namespace sne
{
	public class OutputStream : ByteStream
	{
		private readonly MemoryStream _buffer = new MemoryStream();
		private readonly BinaryWriter _writer;

		public OutputStream()
		{
			_writer = new BinaryWriter(_buffer, Encoding.UTF8);
		}

		public override bool isInput()
		{
			return false;
		}

		/// <summary>
		/// The bytes written so far.
		/// </summary>
		public byte[] toArray()
		{
			_writer.Flush();
			return _buffer.ToArray();
		}

		public void write(bool value)
		{
			_writer.Write((byte)(value ? 1 : 0));
		}

		public void write(byte value)
		{
			_writer.Write(value);
		}

		public void write(sbyte value)
		{
			_writer.Write(value);
		}

		public void write(short value)
		{
			_writer.Write(value);
		}

		public void write(ushort value)
		{
			_writer.Write(value);
		}

		public void write(int value)
		{
			_writer.Write(value);
		}

		public void write(uint value)
		{
			_writer.Write(value);
		}

		public void write(long value)
		{
			_writer.Write(value);
		}

		public void write(ulong value)
		{
			_writer.Write(value);
		}

		public void write(float value)
		{
			_writer.Write(value);
		}

		public void write(string value)
		{
			if (value == null)
			{
				_writer.Write(-1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			_writer.Write(bytes.Length);
			_writer.Write(bytes);
		}
	}
}
