// Stand-in for the Xxtea library's XXTEA class: the XXTEA block cipher (Corrected Block TEA,
// Wheeler and Needham) over byte arrays, as the patch files' format uses it. The data is packed
// into little-endian 32-bit words with its byte length as a last word; the key is the UTF-8 bytes
// of the password, cut or zero-padded to 16 bytes.
using System;
using System.Text;

namespace Xxtea
{
	public static class XXTEA
	{
		private const uint Delta = 0x9E3779B9;

		public static byte[] Encrypt(byte[] data, string key)
		{
			return Encrypt(data, Encoding.UTF8.GetBytes(key));
		}

		/// <summary>
		/// Gives null when the data was not made with this key.
		/// </summary>
		public static byte[] Decrypt(byte[] data, string key)
		{
			return Decrypt(data, Encoding.UTF8.GetBytes(key));
		}

		private static byte[] Encrypt(byte[] data, byte[] key)
		{
			if (data.Length == 0)
			{
				return data;
			}
			uint[] v = toUInt32Array(data, true);
			encryptBlock(v, toUInt32Array(fixKey(key), false));
			return toByteArray(v, false);
		}

		private static byte[] Decrypt(byte[] data, byte[] key)
		{
			if (data.Length == 0)
			{
				return data;
			}
			uint[] v = toUInt32Array(data, false);
			decryptBlock(v, toUInt32Array(fixKey(key), false));
			return toByteArray(v, true);
		}

		private static uint mx(uint sum, uint y, uint z, int p, uint e, uint[] k)
		{
			return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ (int)e] ^ z));
		}

		private static void encryptBlock(uint[] v, uint[] k)
		{
			int n = v.Length;
			int rounds = 6 + 52 / n;
			uint sum = 0;
			uint z = v[n - 1];
			uint y;
			do
			{
				sum += Delta;
				uint e = (sum >> 2) & 3;
				int p;
				for (p = 0; p < n - 1; p++)
				{
					y = v[p + 1];
					z = v[p] += mx(sum, y, z, p, e, k);
				}
				y = v[0];
				z = v[n - 1] += mx(sum, y, z, p, e, k);
			}
			while (--rounds > 0);
		}

		private static void decryptBlock(uint[] v, uint[] k)
		{
			int n = v.Length;
			int rounds = 6 + 52 / n;
			uint sum = unchecked((uint)rounds * Delta);
			uint y = v[0];
			uint z;
			do
			{
				uint e = (sum >> 2) & 3;
				int p;
				for (p = n - 1; p > 0; p--)
				{
					z = v[p - 1];
					y = v[p] -= mx(sum, y, z, p, e, k);
				}
				z = v[n - 1];
				y = v[0] -= mx(sum, y, z, p, e, k);
				sum -= Delta;
			}
			while (--rounds > 0);
		}

		private static byte[] fixKey(byte[] key)
		{
			if (key.Length == 16)
			{
				return key;
			}
			byte[] fixedKey = new byte[16];
			Array.Copy(key, fixedKey, Math.Min(key.Length, 16));
			return fixedKey;
		}

		private static uint[] toUInt32Array(byte[] data, bool includeLength)
		{
			int length = data.Length;
			int n = (length + 3) / 4;
			uint[] result = new uint[includeLength ? n + 1 : n];
			for (int i = 0; i < length; i++)
			{
				result[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
			}
			if (includeLength)
			{
				result[n] = (uint)length;
			}
			return result;
		}

		private static byte[] toByteArray(uint[] data, bool includeLength)
		{
			int n = data.Length << 2;
			if (includeLength)
			{
				int m = (int)data[data.Length - 1];
				n -= 4;
				if (m < n - 3 || m > n)
				{
					return null;
				}
				n = m;
			}
			byte[] result = new byte[n];
			for (int i = 0; i < n; i++)
			{
				result[i] = (byte)(data[i >> 2] >> ((i & 3) << 3));
			}
			return result;
		}
	}
}
