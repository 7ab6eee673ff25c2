// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA Encoder and Decoder (the SDK's interfaces
// are in src/SevenZip): both hand the work to the SharpCompress package's LZMA coder. The encoder
// writes a raw LZMA stream with the 5-byte coder properties written apart, as the SDK's does.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder : ICoder, IWriteCoderProperties
	{
		private readonly LzmaEncoderProperties _properties = new LzmaEncoderProperties();

		public void WriteCoderProperties(Stream outStream)
		{
			using (var lzma = new LzmaStream(_properties, false, Stream.Null))
			{
				byte[] properties = lzma.Properties;
				outStream.Write(properties, 0, properties.Length);
			}
		}

		/// <summary>
		/// Compresses inSize bytes of inStream (all of it for -1) into outStream.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			long outStart = progress != null ? outStream.Position : 0;
			long done = 0;
			using (var lzma = new LzmaStream(_properties, false, outStream))
			{
				byte[] buffer = new byte[1 << 16];
				while (inSize < 0 || done < inSize)
				{
					int want = inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - done);
					int read = inStream.Read(buffer, 0, want);
					if (read <= 0)
					{
						break;
					}
					lzma.Write(buffer, 0, read);
					done += read;
				}
			}
			if (progress != null)
			{
				progress.SetProgress(done, outStream.Position - outStart);
			}
		}
	}

	public class Decoder : ICoder, ISetDecoderProperties
	{
		private readonly SharpCompress.Compressors.LZMA.Decoder _decoder = new SharpCompress.Compressors.LZMA.Decoder();

		public void SetDecoderProperties(byte[] properties)
		{
			_decoder.SetDecoderProperties(properties);
		}

		/// <summary>
		/// Decompresses from inStream until outSize bytes are written to outStream.
		/// </summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			if (outSize == 0)
			{
				return;
			}
			long inStart = progress != null ? inStream.Position : 0;
			long outStart = progress != null ? outStream.Position : 0;
			_decoder.Code(inStream, outStream, inSize, outSize, null);
			if (progress != null)
			{
				progress.SetProgress(inStream.Position - inStart, outStream.Position - outStart);
			}
		}
	}
}
