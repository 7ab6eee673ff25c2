// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types: each holds its value plainly (no
// in-memory encryption) and converts to and from the plain type, so the game's arithmetic works.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		private static int cryptoKey;

		[SerializeField]
		private int hiddenValue;

		private ObscuredInt(int value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.hiddenValue;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			return new ObscuredInt(input.hiddenValue + 1);
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt(input.hiddenValue - 1);
		}

		public bool Equals(ObscuredInt other)
		{
			return hiddenValue == other.hiddenValue;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format)
		{
			return hiddenValue.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
	{
		private static int cryptoKey;

		[SerializeField]
		private float hiddenValue;

		private ObscuredFloat(float value)
		{
			hiddenValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.hiddenValue;
		}

		public static ObscuredFloat operator ++(ObscuredFloat input)
		{
			return new ObscuredFloat(input.hiddenValue + 1f);
		}

		public static ObscuredFloat operator --(ObscuredFloat input)
		{
			return new ObscuredFloat(input.hiddenValue - 1f);
		}

		public bool Equals(ObscuredFloat other)
		{
			return hiddenValue.Equals(other.hiddenValue);
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue.ToString();
		}

		public string ToString(string format)
		{
			return hiddenValue.ToString(format);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return hiddenValue.ToString(format, provider);
		}
	}

	[Serializable]
	public sealed class ObscuredString
	{
		[SerializeField]
		private string hiddenValue;

		private ObscuredString()
		{
		}

		private ObscuredString(string value)
		{
			hiddenValue = value;
		}

		public static implicit operator ObscuredString(string value)
		{
			return value == null ? null : new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			return value == null ? null : value.hiddenValue;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ObscuredString;
			return other != null && string.Equals(hiddenValue, other.hiddenValue);
		}

		public override int GetHashCode()
		{
			return hiddenValue.GetHashCode();
		}

		public override string ToString()
		{
			return hiddenValue;
		}
	}

	[Serializable]
	public struct ObscuredBool
	{
		private static byte cryptoKey;

		[SerializeField]
		private bool hiddenValue;

		public static void SetNewCryptoKey(byte newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool { hiddenValue = value };
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.hiddenValue;
		}
	}

	[Serializable]
	public struct ObscuredUInt
	{
		private static uint cryptoKey;

		[SerializeField]
		private uint hiddenValue;

		public static void SetNewCryptoKey(uint newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredUInt(uint value)
		{
			return new ObscuredUInt { hiddenValue = value };
		}

		public static implicit operator uint(ObscuredUInt value)
		{
			return value.hiddenValue;
		}
	}

	[Serializable]
	public struct ObscuredULong
	{
		private static ulong cryptoKey;

		[SerializeField]
		private ulong hiddenValue;

		public static void SetNewCryptoKey(ulong newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredULong(ulong value)
		{
			return new ObscuredULong { hiddenValue = value };
		}

		public static implicit operator ulong(ObscuredULong value)
		{
			return value.hiddenValue;
		}
	}

	[Serializable]
	public struct ObscuredUShort
	{
		private static ushort cryptoKey;

		[SerializeField]
		private ushort hiddenValue;

		public static void SetNewCryptoKey(ushort newKey)
		{
			cryptoKey = newKey;
		}

		public static implicit operator ObscuredUShort(ushort value)
		{
			return new ObscuredUShort { hiddenValue = value };
		}

		public static implicit operator ushort(ObscuredUShort value)
		{
			return value.hiddenValue;
		}
	}
}
