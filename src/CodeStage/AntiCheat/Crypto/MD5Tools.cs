/*
 * Computes MD5 digests of UTF-8 strings, streams or byte arrays and returns them as lowercase hex
 * text, two characters per byte, reusing one shared hasher and one shared builder.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace CodeStage.AntiCheat.Crypto
{
    internal class MD5Tools
    {
        static readonly MD5 md5Hash = MD5.Create();
        static readonly StringBuilder sBuilder = new StringBuilder();

        internal static string GetMD5(string inputStr)
        {
            return GetMD5(Encoding.UTF8.GetBytes(inputStr));
        }

        internal static string GetMD5(Stream stream)
        {
            byte[] data = md5Hash.ComputeHash(stream);
            return ConvertBytesToString(data);
        }

        internal static string GetMD5(byte[] bytes)
        {
            byte[] data = md5Hash.ComputeHash(bytes);
            return ConvertBytesToString(data);
        }

        static string ConvertBytesToString(byte[] bytes)
        {
            int length = bytes.Length;

            // Clearing the shared builder keeps text from the previous call out of this result.
            sBuilder.Length = 0;
            for (int i = 0; i < length; i++)
            {
                // A byte of 10 becomes "0a".
                sBuilder.Append(bytes[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }
    }
}
