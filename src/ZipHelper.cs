/*
 * Turns a string into gzip-compressed UTF-8 bytes and back again.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// UTF-8 text compressed with gzip, and back.
/// </summary>
public static class ZipHelper
{
	public static byte[] CompressString(string text)
	{
		MemoryStream output = new MemoryStream();
		using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			zip.Write(bytes, 0, bytes.Length);
		}
		return output.ToArray();
	}

	public static string UncompressString(byte[] data)
	{
		using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}
