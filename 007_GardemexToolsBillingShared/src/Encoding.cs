/*
 * Supplies ISO-8859-1 as the fallback encoding whenever CheckEncoding receives null.
 */
using System.Text;

namespace Gardemex.Tools.Billing.Shared
{
    public static class Encoding
    {
        public static readonly System.Text.Encoding Iso = System.Text.Encoding.GetEncoding("iso-8859-1");

        public static System.Text.Encoding CheckEncoding(System.Text.Encoding encoding)
        {
            return encoding ?? Iso;
        }
    }
}
