// Stand-in for the Anti-Cheat Toolkit's obscured types: a value is kept XOR-encrypted with the key
// that was current when it was set, and decrypted on read. Not the toolkit.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredDouble
	{
		static long cryptoKey = 0x5DEECE66DL;

		readonly long key;
		readonly long hiddenValue;

		ObscuredDouble(double value)
		{
			key = cryptoKey;
			hiddenValue = BitConverter.DoubleToInt64Bits(value) ^ key;
		}

		/// <summary>Values set after this call use the new key.</summary>
		public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; }

		public long GetEncrypted() { return hiddenValue; }

		double Decrypt() { return BitConverter.Int64BitsToDouble(hiddenValue ^ key); }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble value) { return value.Decrypt(); }
		public static ObscuredDouble operator ++(ObscuredDouble input) { return new ObscuredDouble(input.Decrypt() + 1); }
		public static ObscuredDouble operator --(ObscuredDouble input) { return new ObscuredDouble(input.Decrypt() - 1); }
		public override string ToString() { return Decrypt().ToString(); }
	}

	public struct ObscuredFloat
	{
		static int cryptoKey = 0x2F1A7B;

		readonly int key;
		readonly int hiddenValue;

		ObscuredFloat(float value)
		{
			key = cryptoKey;
			hiddenValue = BitConverter.SingleToInt32Bits(value) ^ key;
		}

		public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }

		public int GetEncrypted() { return hiddenValue; }

		float Decrypt() { return BitConverter.Int32BitsToSingle(hiddenValue ^ key); }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.Decrypt(); }
		public override string ToString() { return Decrypt().ToString(); }
	}
}
