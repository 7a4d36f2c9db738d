using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// GZip compression of the comment texts stored in the step database. A stored comment is the
    /// Base64 text of the GZip stream of the comment's UTF-8 bytes.
    /// </summary>
    public static class Compression
    {
        /// <summary>
        /// Compresses text for storage; null stays null.
        /// </summary>
        public static string Compress(string text)
        {
            if (text == null)
            {
                return null;
            }
            return Convert.ToBase64String(CompressGZip(General.ConvertStringToBytes(text)));
        }

        /// <summary>
        /// Restores the text that Compress stored; null stays null and "" stays "".
        /// </summary>
        public static string Uncompress(string compressedText)
        {
            if (string.IsNullOrEmpty(compressedText))
            {
                return compressedText;
            }
            return Encoding.UTF8.GetString(DecompressGZip(Convert.FromBase64String(compressedText)));
        }

        public static byte[] CompressGZip(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        private static byte[] DecompressGZip(byte[] data)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
