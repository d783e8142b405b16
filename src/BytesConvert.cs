/*
 * Wraps Convert's hex methods: output is uppercase, and odd-length or non-hex input throws
 * FormatException.
 */
using System;

// 16進文字列 <-> バイト列 (enc.cs)
public static class BytesConvert
{
	public static byte[] FromHexString(string s)
	{
		return Convert.FromHexString(s);
	}

	public static string ToHexString(byte[] b)
	{
		return Convert.ToHexString(b);
	}
}
