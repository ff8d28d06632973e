/*
 * Converts between integers and big-endian byte arrays, and reads values and length-prefixed
 * strings at given offsets in reply messages.
 */
using Newtonsoft.Json;

public static class ConversionRules
{
	/// <summary>
	/// The most significant byte comes first; for example, 258 becomes 00 00 00 00 00 00 01 02.
	/// </summary>
	public static byte[] LongToBytes(long l)
	{
		byte[] bytes = new byte[8];
		for (int i = 7; i >= 0; i--) {
			bytes[i] = (byte)(l & 0xFF);
			l >>= 8;
		}
		return bytes;
	}
	
	/// <summary>
	/// Reads the first eight bytes, most significant first, so b must hold at least eight bytes.
	/// </summary>
	public static long BytesToLong(byte[] b)
	{
		long val = 0;
		for (int i=0; i<8; i++) {
			val <<= 8;
			val |= (b[i] & 0xFF);
		}
		return val;
	}
	
	/// <summary>
	/// Same ordering as LongToBytes over four bytes, so -1 gives FF FF FF FF.
	/// </summary>
	public static byte[] IntToBytes(int l)
	{
		byte[] bytes = new byte[4];
		for (int i = 3; i >= 0; i--) {
			bytes[i] = (byte)(l & 0xFF);
			l >>= 8;
		}
		return bytes;
	}
	
	public static int BytesToInt(byte[] b)
	{
		int val = 0;
		for (int i=0; i<4; i++) {
			val <<= 8;
			val |= (b[i] & 0xFF);
		}
		return val;
	}
	
	public static byte[] ShortToBytes(short l)
	{
		byte[] bytes = new byte[2];
		for (int i = 1; i >= 0; i--) {
			bytes[i] = (byte)(l & 0xFF);
			l >>= 8;
		}
		return bytes;
	}
	
	/// <summary>
	/// The cast per byte keeps the OR in short; with a high first byte, the result is negative.
	/// </summary>
	public static short BytesToShort(byte[] b)
	{
		short val = 0;
		for (int i=0; i<2; i++) {
			val <<= 8;
			val |= (short)(b[i] & 0xFF);
		}
		return val;
	}

	/// <summary>
	/// Copies four bytes from offset and decodes them big-endian; offset+4 must lie within the
	/// array.
	/// </summary>
	public static int GetIntFromBytes(byte[] arrBytes, int offset)
	{
		byte[] bytes = new byte[4];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = arrBytes[i + offset];
		}
		
		return BytesToInt(bytes);
	}
	
	public static short GetShortFromBytes(byte[] arrBytes, int offset)
	{
		byte[] bytes = new byte[2];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = arrBytes[i + offset];
		}
		
		return BytesToShort(bytes);
	}	
	
	public static long GetLongFromBytes(byte[] arrBytes, int offset)
	{
		byte[] bytes = new byte[8];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = arrBytes[i + offset];
		}
		
		return BytesToLong(bytes);
	}

	/// <summary>
	/// Reads a one-byte length and then that many UTF-8 bytes, advancing offset past both; lengths
	/// run 0 to 255.
	/// </summary>
	public static string GetShortStringFromBytes(byte[] arrBytes, ref int offset)
	{
		byte strLength = arrBytes[offset];
		offset += 1;
		byte[] stringBytes = new byte[strLength];
		
		for (int i = 0; i < strLength; i++)
		{
			stringBytes[i] = arrBytes[i + offset];
		}
		
		offset += strLength;
		
		return System.Text.Encoding.UTF8.GetString(stringBytes);
	}

	// Register reply: [2][account id 8].
	public static byte[] GetAccountID(byte[] arrBytes)
	{
		byte[] bytes = new byte[8];
		System.Array.Copy(arrBytes, 1, bytes, 0, bytes.Length);
		return bytes;
	}

	// Start game reply: [3][room id 8][player id 1][track seed 4].
	public static byte[] GetRoomID(byte[] arrBytes)
	{
		byte[] bytes = new byte[8];
		System.Array.Copy(arrBytes, 1, bytes, 0, bytes.Length);
		return bytes;
	}

	/// <summary>
	/// Byte 9 follows the code byte and the 8-byte room id.
	/// </summary>
	public static byte GetPlayerID(byte[] arrBytes)
	{
		return arrBytes[9];
	}

	/// <summary>
	/// The 4-byte value starts at byte 10, after the code, room id and player id.
	/// </summary>
	public static int GetTrassaNum(byte[] arrBytes)
	{
		return GetIntFromBytes(arrBytes, 10);
	}
}
