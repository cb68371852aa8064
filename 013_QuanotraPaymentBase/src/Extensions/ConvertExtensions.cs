/*
 * Converts strings and byte arrays in both directions, using either UTF-8 or Windows-1252.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace Quanotra.Payment.Base.Extensions
{
    public static class ConvertExtensions
    {
        public static string ToUTF8String(this byte[] bytes)
        {
            // StreamReader defaults to UTF-8 but follows any byte-order mark it finds, so input
            // with a BOM is decoded by that mark instead.
            return new StreamReader(new MemoryStream(bytes)).ReadToEnd();
        }

        public static string ToWin1252String(this byte[] bytes)
        {
            // On .NET Core and later, GetEncoding throws for Windows-1252 unless a code-pages
            // encoding provider is registered first.
            return Encoding.GetEncoding("Windows-1252").GetString(bytes, 0, bytes.Count());
        }

        public static byte[] ToUTF8Bytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static byte[] ToWin1252Bytes(this string text)
        {
            return Encoding.GetEncoding("Windows-1252").GetBytes(text);
        }
    }
}
