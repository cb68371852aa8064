/*
 * Builds fixed-width text fields. Each helper pads its input to an exact size and raises
 * XmlFormatException when the input is already too wide, so a returned field always has the
 * requested size.
 */
using System;
using System.Globalization;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;

namespace Gardemex.Tools.Billing.Shared.Xml
{
    public class BaseRecordBuilder
    {
        /// <summary>
        /// LeftZeroes pads with zeros on the left and RightSpaces with spaces on the right; any
        /// other Padding value throws ArgumentException.
        /// </summary>
        public static string PadString(string input, int length, Padding dir)
        {
            if (input.Length > length)
            {
                throw new XmlFormatException(ErrorHandlers.ParamLengthError, input);
            }

            switch(dir)
            {
                case Padding.LeftZeroes:                
                    return input.PadLeft(length, '0');
                    
                case Padding.RightSpaces:
                    return input.PadRight(length, ' ');
            }

            throw new ArgumentException("The padding direction is not valid");
        }

        /// <summary>
        /// Formats with two decimals in the invariant culture: 12.5 with length 8 becomes 12.50,
        /// then 1250, then 00001250, and the comma variant gives 00012,50.
        /// </summary>
        public static string PadDecimalWithoutDot(decimal value, int length)
        {
            return PadString(value.ToString("0.00", CultureInfo.InvariantCulture).Replace(".", ""), length, Padding.LeftZeroes);
        }

        public static string PadDecimalWithComma(decimal value, int length)
        {
            return PadString(value.ToString("0.00", CultureInfo.InvariantCulture).Replace(".", ","), length, Padding.LeftZeroes);
        }

        /// <summary>
        /// Line breaks are unified and empty lines dropped before counting. Each line loses leading
        /// spaces and all tabs, then is padded to lineLength, and missing lines are filled with
        /// blanks. For example, Hi and There with 3 lines of 5 give 15 characters: Hi, three
        /// spaces, There, then five spaces.
        /// </summary>
        public static string PadMessage(string input, int linesNumber, int lineLength)
        {
            input = input.Replace(Environment.NewLine, "\n");

            string[] messageLines = input.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

            string result = "";

            if (messageLines.Length > linesNumber)
            {
                throw new XmlFormatException(ErrorHandlers.MsgLinesError, input);
            }

            foreach (string line in messageLines)
            {
                result += PadString(line.TrimStart(new[] { ' ' }).Replace("\t", ""), lineLength, Padding.RightSpaces);
            }

            for (int i = 0; i < (linesNumber - messageLines.Length); i++)
            {
                result += "".PadRight(lineLength, ' ');
            }

            return result;
        }
    }
}
