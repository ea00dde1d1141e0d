/*
 * Converts loosely typed script arguments into concrete values. Most converters call ToString on
 * the argument and strip surrounding quotes with StripStartEndQuotes. They then parse the text
 * case-insensitively into an enum, number, byte or string, and throw an Exception that names the
 * bad input when parsing fails. The number converters share one rule: the words true and false, in
 * any case, stand for 1 and 0. Other methods pull characters or bytes out of a string, build a
 * byte array from a comma list, decode backslash escapes, keep only printable text and check an
 * EZ-B board index against TALBERELManager.EZBs. Every method is static and keeps no state, so
 * calls may come in any order.
 */
using TALBEREL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ARC.Scripting.EZScript
{
    /// <summary>
    /// Helper Functions
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Utility Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static MusicSynth.NotesEnum GetMusicNote(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try string note
            if (Enum.TryParse(str, true, out MusicSynth.NotesEnum note))
                return note;

            // Reached only when the text is neither a member name, in any letter case, nor a
            // numeric string. Enum.TryParse accepts a numeric string even when no member has that
            // value.
            throw new Exception($"Unknown Musical Note: {str} (Check the manual, the format is either an INT or string note description \"C2\", \"D1\", or \"Eb2\", etc...)");
        }
        /// <summary>
        /// Utility Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static MusicSynth.SignalTypeEnum GetMusicSignalType(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try by Text
            if (Enum.TryParse(str, true, out MusicSynth.SignalTypeEnum signedType))
                return signedType;

            // The failure message lists every member name, separated by spaces, in the order
            // Enum.GetValues returns them.
            string options = "";
            foreach (var e in Enum.GetValues(typeof(MusicSynth.SignalTypeEnum)))
                options += $"{e} ";

            throw new Exception($"Unknown Musical Signal Type: {str} (Check the manual, the options are: {options.Trim()}. Or you can use an INT starting at index 0.)");
        }
        /// <summary>
        /// Utility Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static MovementManager.MovementDirectionEnum GetMovementDirection(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try named direction
            if (Enum.TryParse(str, true, out MovementManager.MovementDirectionEnum dir))
                return dir;

            throw new Exception($"Unknown Direction: {str}");
        }
        /// <summary>
        /// Utility Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static TALBEREL.Uart.BAUD_RATE_ENUM GetBaudRate(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            foreach (var e in Enum.GetValues(typeof(TALBEREL.Uart.BAUD_RATE_ENUM)))
            {
                // The member name is lowercased before baud_ is removed, so the prefix is dropped
                // whatever its case. The input 9600 therefore matches a member named with that
                // prefix followed by 9600.
                if (str.ToLower() == e.ToString().ToLower().Replace("baud_", ""))
                    return (TALBEREL.Uart.BAUD_RATE_ENUM)e;
            }

            throw new Exception($"Unknown Baudrate: {str}");
        }
        /// <summary>
        /// Utility Method
        /// </summary>
        /// <param name="inStr"></param>
        /// <param name="splitChar"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string Split(string inStr, string splitChar, int field)
        {
            try
            {
                // Both the separator and the text are unquoted first, so a quoted comma from a
                // script splits on a bare comma.
                splitChar = Helper.StripStartEndQuotes(splitChar);
                inStr = Helper.StripStartEndQuotes(inStr).Trim();

                // StringSplitOptions.None keeps empty fields, so field numbers stay aligned with
                // separator positions: a,,c split on a comma gives an empty field 1 and c as field
                // 2.
                var arr = inStr.Split(new string[] { splitChar }, StringSplitOptions.None);

                //Send back
                return arr[field].Trim();
            }
            catch (Exception exc)
            {
                // Any failure, such as a field number below zero or past the last field, is
                // rethrown with the text, the separator and the field number in the message.
                throw new Exception($"Error splitting '{inStr}' with SplitChar: '{splitChar}' to field #{field}. {exc.Message}");
            }
        }
        /// <summary>
        /// Asc and Desc are separate members from Ascending and Descending, so a caller testing the
        /// result must handle both spellings of each direction.
        /// </summary>
        public enum AscendDescendEnum { Ascending, Descending, Asc, Desc };
        public static AscendDescendEnum GetAscendingDescending(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try by text
            if (Enum.TryParse(str, true, out AscendDescendEnum direction))
                return direction;

            throw new Exception("Unknown sort type. Must be Ascending or Descending: " + str);
        }
        public enum HigherLowerEqualsEnum { Higher, Lower, Equals };
        public static HigherLowerEqualsEnum GetHigherLowerEquals(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try by text
            if (Enum.TryParse(str, true, out HigherLowerEqualsEnum direction))
                return direction;

            throw new Exception("Unknown Higher Lower Equals: " + str);
        }
        public enum TrueFalseEnum { True, False };
        public static TrueFalseEnum GetTrueOrFalse(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try by int
            if (Functions.IsNumeric(str))
            {
                int n = int.Parse(str);
                // A numeric string maps by its value: 1 or more means true, and 0 or less means
                // false. So 5 gives True and -2 gives False.
                if (n >= 1)
                    str = "true";
                else
                    str = "false";
            }

            //Try by Text True False
            if (Enum.TryParse(str, true, out TrueFalseEnum outEnum))
                return outEnum;

            throw new Exception("Expecting True or False. Received: " + str);
        }
        public enum OnOffEnum { On, Off };
        public static OnOffEnum GetOnOff(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            //Try by int
            if (Functions.IsNumeric(str))
            {
                int n = int.Parse(str);
                // Same numeric rule as GetTrueOrFalse: 2 becomes On and 0 becomes Off.
                if (n >= 1)
                    str = "on";
                else
                    str = "off";
            }

            //Try by Text On Off
            if (Enum.TryParse(str, true, out OnOffEnum outEnum))
                return outEnum;

            throw new Exception("Unknown On/Off Value: " + str);
        }

        public static string GetTextCommand(object obj, params string[] knownCommands)
        {
            string input = obj.ToString();

            input = Helper.StripStartEndQuotes(input);

            // Returns the input as written, not the matching known command, so STOP checked
            // against Stop comes back as STOP. With no known commands it always throws.
            for (int index = 0; index < knownCommands.Length; index++)
            {
                if (input.ToLower() == knownCommands[index].ToLower())
                    return input;
            }

            throw new Exception("Unknown Command: " + input);
        }

        public static decimal GetNumberBetweenRange(object obj, decimal low, decimal high)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            // Convert.ToDecimal parses with the current culture and throws FormatException on
            // non-numeric text.
            decimal num = Convert.ToDecimal(str);

            // Zero skips the range check entirely. With low 1 and high 10, the input 0 returns 0,
            // while 11 throws Number too high.
            if (num != 0M)
            {
                if (num < low)
                    throw new Exception("Number too low");

                if (num > high)
                    throw new Exception("Number too high");
            }

            return num;
        }
        public static int GetInt(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            // True and false in any case map to 1 and 0 before numeric parsing, so boolean script
            // values work as numbers. Other text goes to Convert.ToInt32, which throws on 1.5.
            if (str.Equals("true", StringComparison.OrdinalIgnoreCase))
                return 1;

            if (str.Equals("false", StringComparison.OrdinalIgnoreCase))
                return 0;

            return Convert.ToInt32(str);
        }
        public static decimal GetDecimal(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            if (str.Equals("true", StringComparison.OrdinalIgnoreCase))
                return 1M;

            if (str.Equals("false", StringComparison.OrdinalIgnoreCase))
                return 0M;

            return Convert.ToDecimal(str);
        }
        public static double GetDouble(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            if (str.Equals("true", StringComparison.OrdinalIgnoreCase))
                return 1D;

            if (str.Equals("false", StringComparison.OrdinalIgnoreCase))
                return 0D;

            return Convert.ToDouble(str);
        }
        public static byte GetByte(object obj)
        {
            string str = obj.ToString();

            str = Helper.StripStartEndQuotes(str);

            if (str.Equals("true", StringComparison.OrdinalIgnoreCase))
                return 1;

            if (str.Equals("false", StringComparison.OrdinalIgnoreCase))
                return 0;

            // Convert.ToByte throws OverflowException outside 0 to 255, for example on 256.
            return Convert.ToByte(str);
        }
        public static string DecodeEscape(object obj)
        {
            // Each backslash followed by one of \ a b f n r t v becomes the character at the same
            // position in the parallel replacement string, so the two characters \t become a tab.
            // Other pairs, such as \x, stay as written.
            string str = obj.ToString();

            // One pass over the escapes, so "\\\\n" is an escaped backslash followed by n.
            return Regex.Replace(str, @"\\([\\abfnrtv])", m => "\\\a\b\f\n\r\t\v"["\\abfnrtv".IndexOf(m.Groups[1].Value)].ToString());
        }
        /// <summary>
        /// Strip off quotes on front and end, if no quotes exist, nothing happens.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string StripStartEndQuotes(object obj)
        {
            string value = obj.ToString();

            value = Common.StrRemoveToStart(value, '"', true);
            value = Common.StrRemoveToEnd(value, '"', true);
            return value;
        }
        public static string GetCharAt(object obj, int index)
        {
            string str = obj.ToString();

            // The leading and trailing quotes are removed only as a pair. Text quoted at just one
            // end keeps its quote, and that quote counts toward the index.
            if (str.StartsWith("\"") && str.EndsWith("\""))
                str = str.Remove(str.Length - 1).Remove(0, 1);

            try
            {
                return str[index].ToString();
            }
            catch (Exception exc)
            {
                throw new Exception($"Error GetCharAt:{index} and variable length: {str.Length}. {exc.Message}");
            }
        }
        public static long GetNumberFromBytes(object obj)
        {
            string str = obj.ToString();

            //Convert bytes to array
            List<byte> arr = new List<byte>();

            try
            {
                // Each character is narrowed to one byte, so the string is read as raw bytes. Two
                // bytes are read as a signed Int16 in the machine's byte order, so two characters
                // with code 255 give -1.
                foreach (char o in str)
                    arr.Add((byte)o);

                //No bytes
                if (arr.Count == 0)
                    return 0;

                //Byte
                if (arr.Count == 1)
                    return arr[0];

                //Two bytes, Int16
                if (arr.Count == 2)
                    return BitConverter.ToInt16(arr.ToArray(), 0);

                //Four bytes, Int32
                if (arr.Count == 4)
                    return BitConverter.ToInt32(arr.ToArray(), 0);

                //Eight bytes, Int64
                if (arr.Count == 8)
                    return BitConverter.ToInt64(arr.ToArray(), 0);

                // Lengths other than 0, 1, 2, 4 and 8 end here. A single character returns its
                // code, so A gives 65.
                throw new Exception("Unknown variale size");
            }
            catch (Exception exc)
            {
                // This catch also receives the size error above, so a 3-character string reports
                // length 3 in one combined message.
                throw new Exception($"Error GetNumber from variable length {arr.Count}. {exc.Message}");
            }
        }
        public static byte GetByteAt(object obj, int index)
        {
            string str = obj.ToString();

            try
            {
                // No quotes are stripped here, so index 0 of a quoted string returns 34, the code
                // of the quote mark.
                return (byte)str[index];
            }
            catch (Exception exc)
            {
                throw new Exception($"Error GetByteAt {index} from variable length {str.Length}. {exc.Message}");
            }
        }
        /// <summary>
        /// Split on comma, designated as hex or byte. If hex each will be converted to byte in output
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="boardNum"></param>
        /// <returns></returns>
        public static byte[] GetArrayOfBytesFromHexString(object obj, int boardNum)
        {
            // Only a lowercase 0x prefix selects hexadecimal; every other element goes through
            // GetByte. So 0x1F, 10, true yields 31, 10 and 1, and adjacent commas produce no
            // element.
            string str = obj.ToString();
            List<byte> bytes = new List<byte>();

            var splits = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string o in splits)
            {
                string s = o.Trim();

                //Hex
                if (s.StartsWith("0x"))
                    bytes.Add(byte.Parse(s.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber));
                else
                    bytes.Add(Helper.GetByte(s));
            }

            return bytes.ToArray();
        }
        public static string HTTPGet(string url)
        {
            throw new Exception($"Unable to HTTPGet {url}");
        }
        public static bool IsConnected(int boardIndex)
        {
            //Invalid
            if (boardIndex >= TALBERELManager.EZBs.Length || boardIndex < 0)
            {
                throw new Exception($"Invalid EZ-B Board Index: {boardIndex}");
            }

            return TALBERELManager.EZBs[boardIndex].IsConnected;
        }
        /// <summary>
        /// Converting from a Unicode string
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        public static string ConvertToString(object inStr)
        {
            // Keeps printable ASCII (codes 32 to 126), drops other characters and stops at the
            // first NUL. So A, B, tab, C, NUL, D gives ABC.
            string newStr = string.Empty;
            foreach (char c in inStr.ToString().ToCharArray())
            {
                if (c >= 32 && c <= 126)
                {
                    newStr += c.ToString();
                }
                else if (c == 0)
                    break;
            }
            return newStr;
        }
        /// <summary>
        /// Covert from an int to a hex string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertToHex(int value)
        {
            // X2 pads to at least two uppercase hex digits: 10 gives 0x0A, 300 gives 0x12C and -1
            // gives 0xFFFFFFFF.
            return string.Format("0x{0:X2}", value);
        }
    }
}
