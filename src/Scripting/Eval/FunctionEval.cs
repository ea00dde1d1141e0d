/*
 * Maps every read opcode to an argument range and a lambda that computes its value, and holds the
 * conversions those lambdas use. Lambdas take their arguments as plain objects and coerce them
 * through Num, Dbl, Int, Str, ToBool, Date and Span, which throw an Exception naming the value
 * when it cannot be read as the wanted kind. Lambda results keep the type of whatever they call:
 * double, int, bool, DateTime, or text built by Chars from board bytes. Normalize then folds
 * booleans and the other number types into decimal. Compare uses the same order of kinds that
 * IsNum starts: numbers first, then dates, then spans, then text.
 */
using ARC;
using ARC.Scripting;
using ARC.Scripting.Eval;
using ARC.Scripting.EZScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExpressionEvaluation
{
    /// <summary>
    /// The read functions of OpCodeReadEnum and the value rules shared with ExpressionEval. Values
    /// are decimal (numbers; true is 1 and false is 0, as VariableManager stores them), string,
    /// DateTime or TimeSpan. Text that looks like a number counts as a number, because variables
    /// keep no type beyond their text.
    /// </summary>
    public static class FunctionEval
    {
        /// <summary>
        /// h carries the executor's write helpers; in this table only fileexists uses it. a holds
        /// the evaluated arguments in script order.
        /// </summary>
        internal delegate object Function(ExecutorWriteFunctionsHelper h, object[] a);

        /// <summary>
        /// Each entry holds the least and most arguments and the function. Board reads go through
        /// TALBERELManager, which parses ports such as "D0" or "1.D0" (board 1).
        /// </summary>
        internal static readonly Dictionary<OpCodeReadEnum, (int Min, int Max, Function Fn)> Reads = new Dictionary<OpCodeReadEnum, (int, int, Function)>
        {
            // The lambdas index a without checking its length, so they depend on the argument
            // count lying within Min..Max; widening a range needs the lambda to handle the extra
            // or missing slots, as round and getping do. Trigonometric functions take radians.
            // Round uses AwayFromZero, so round(2.5) gives 3 where the default midpoint rule would
            // give 2.
            [OpCodeReadEnum.sin] = (1, 1, (h, a) => Math.Sin(Dbl(a[0]))),
            [OpCodeReadEnum.cos] = (1, 1, (h, a) => Math.Cos(Dbl(a[0]))),
            [OpCodeReadEnum.tan] = (1, 1, (h, a) => Math.Tan(Dbl(a[0]))),
            [OpCodeReadEnum.sec] = (1, 1, (h, a) => 1 / Math.Cos(Dbl(a[0]))),
            [OpCodeReadEnum.csc] = (1, 1, (h, a) => 1 / Math.Sin(Dbl(a[0]))),
            [OpCodeReadEnum.cot] = (1, 1, (h, a) => 1 / Math.Tan(Dbl(a[0]))),
            [OpCodeReadEnum.asin] = (1, 1, (h, a) => Math.Asin(Dbl(a[0]))),
            [OpCodeReadEnum.acos] = (1, 1, (h, a) => Math.Acos(Dbl(a[0]))),
            [OpCodeReadEnum.atan] = (1, 1, (h, a) => Math.Atan(Dbl(a[0]))),
            [OpCodeReadEnum.sinh] = (1, 1, (h, a) => Math.Sinh(Dbl(a[0]))),
            [OpCodeReadEnum.cosh] = (1, 1, (h, a) => Math.Cosh(Dbl(a[0]))),
            [OpCodeReadEnum.tanh] = (1, 1, (h, a) => Math.Tanh(Dbl(a[0]))),
            [OpCodeReadEnum.abs] = (1, 1, (h, a) => Math.Abs(Num(a[0]))),
            [OpCodeReadEnum.sqrt] = (1, 1, (h, a) => Math.Sqrt(Dbl(a[0]))),
            [OpCodeReadEnum.ciel] = (1, 1, (h, a) => Math.Ceiling(Num(a[0]))),
            [OpCodeReadEnum.floor] = (1, 1, (h, a) => Math.Floor(Num(a[0]))),
            [OpCodeReadEnum.exp] = (1, 1, (h, a) => Math.Exp(Dbl(a[0]))),
            [OpCodeReadEnum.log10] = (1, 1, (h, a) => Math.Log10(Dbl(a[0]))),
            [OpCodeReadEnum.log] = (1, 1, (h, a) => Math.Log(Dbl(a[0]))),
            [OpCodeReadEnum.max] = (2, 2, (h, a) => Math.Max(Num(a[0]), Num(a[1]))),
            [OpCodeReadEnum.min] = (2, 2, (h, a) => Math.Min(Num(a[0]), Num(a[1]))),
            [OpCodeReadEnum.round] = (1, 2, (h, a) => Math.Round(Num(a[0]), a.Length > 1 ? Int(a[1]) : 0, MidpointRounding.AwayFromZero)),
            [OpCodeReadEnum.e] = (0, 0, (h, a) => Math.E),
            [OpCodeReadEnum.pi] = (0, 0, (h, a) => Math.PI),
            [OpCodeReadEnum.now] = (0, 0, (h, a) => DateTime.Now),
            [OpCodeReadEnum.today] = (0, 0, (h, a) => DateTime.Today),
            [OpCodeReadEnum.mindate] = (0, 0, (h, a) => DateTime.MinValue),
            [OpCodeReadEnum.maxdate] = (0, 0, (h, a) => DateTime.MaxValue),
            [OpCodeReadEnum.monthName] = (0, 1, (h, a) => (a.Length > 0 ? Date(a[0]) : DateTime.Now).ToString("MMMM")),
            [OpCodeReadEnum.addDays] = (2, 2, (h, a) => Date(a[0]).AddDays(Dbl(a[1]))),
            [OpCodeReadEnum.addMonths] = (2, 2, (h, a) => Date(a[0]).AddMonths(Int(a[1]))),
            [OpCodeReadEnum.addYears] = (2, 2, (h, a) => Date(a[0]).AddYears(Int(a[1]))),
            [OpCodeReadEnum.addhours] = (2, 2, (h, a) => Date(a[0]).AddHours(Dbl(a[1]))),
            [OpCodeReadEnum.addminutes] = (2, 2, (h, a) => Date(a[0]).AddMinutes(Dbl(a[1]))),
            [OpCodeReadEnum.addseconds] = (2, 2, (h, a) => Date(a[0]).AddSeconds(Dbl(a[1]))),
            [OpCodeReadEnum.fmtnum] = (2, 2, (h, a) => Num(a[0]).ToString(Str(a[1]))),
            [OpCodeReadEnum.fmtdate] = (2, 2, (h, a) => Date(a[0]).ToString(Str(a[1]))),
            [OpCodeReadEnum.fmttimespan] = (2, 2, (h, a) => Span(a[0]).ToString(Str(a[1]))),
            [OpCodeReadEnum.totalminutes] = (1, 1, (h, a) => Span(a[0]).TotalMinutes),
            [OpCodeReadEnum.totalseconds] = (1, 1, (h, a) => Span(a[0]).TotalSeconds),
            [OpCodeReadEnum.totalhours] = (1, 1, (h, a) => Span(a[0]).TotalHours),
            [OpCodeReadEnum.cdbl] = (1, 1, (h, a) => Dbl(a[0])),
            [OpCodeReadEnum.cint] = (1, 1, (h, a) => Int(a[0])),
            [OpCodeReadEnum.clong] = (1, 1, (h, a) => Convert.ToInt64(Num(a[0]))),
            [OpCodeReadEnum.cuint] = (1, 1, (h, a) => Convert.ToUInt32(Num(a[0]))),
            [OpCodeReadEnum.culong] = (1, 1, (h, a) => Convert.ToUInt64(Num(a[0]))),
            [OpCodeReadEnum.cdatetime] = (1, 1, (h, a) => Date(a[0])),
            [OpCodeReadEnum.currentuserid] = (0, 0, (h, a) => Common.GetRegistryEntry(Constants.RegistryKeys.Email, string.Empty)),
            [OpCodeReadEnum.getspeedleft] = (0, 0, (h, a) => TALBERELManager.MovementManager.GetSpeedLeft()),
            [OpCodeReadEnum.getspeedright] = (0, 0, (h, a) => TALBERELManager.MovementManager.GetSpeedRight()),
            [OpCodeReadEnum.getspeed] = (0, 0, (h, a) => TALBERELManager.MovementManager.GetSpeed()),
            [OpCodeReadEnum.getvolume] = (0, 1, (h, a) => TALBERELManager.EZBs[Board(a)].SoundV4.Volume),
            [OpCodeReadEnum.getcontrolvalue] = (2, 2, (h, a) => throw new Exception("GetControlValue is not supported on mobile")),
            [OpCodeReadEnum.getcputemp] = (0, 1, (h, a) => TALBERELManager.EZBs[Board(a)].EZBv4Manager.GetCPUTemperature()),
            [OpCodeReadEnum.getvoltage] = (0, 1, (h, a) => TALBERELManager.EZBs[Board(a)].EZBv4Manager.GetBatteryVoltage()),
            [OpCodeReadEnum.getadc12] = (1, 1, (h, a) => TALBERELManager.GetADC12Bit(a[0])),
            [OpCodeReadEnum.getadc] = (1, 1, (h, a) => TALBERELManager.GetADC(a[0])),
            [OpCodeReadEnum.getdigital] = (1, 1, (h, a) => TALBERELManager.GetDigital(a[0])),
            [OpCodeReadEnum.getservo] = (1, 1, (h, a) => TALBERELManager.GetServoPosition(a[0])),
            [OpCodeReadEnum.getservospeed] = (1, 1, (h, a) => TALBERELManager.GetServoSpeed(a[0])),
            [OpCodeReadEnum.getservorealtime] = (1, 1, (h, a) => TALBERELManager.GetServoPositionRealtime(a[0])),
            [OpCodeReadEnum.fileexists] = (1, 1, (h, a) => h.doFileExists(a)),
            [OpCodeReadEnum.filereadend] = (1, 1, (h, a) => FileReadManager.FileReadEnd(Str(a[0]))),
            [OpCodeReadEnum.filereadchar] = (1, 1, (h, a) => FileReadManager.FileReadChar(Str(a[0]))),
            [OpCodeReadEnum.filereadline] = (1, 1, (h, a) => FileReadManager.FileReadLine(Str(a[0]))),
            [OpCodeReadEnum.filereadall] = (1, 1, (h, a) => FileReadManager.FileReadAll(Str(a[0]))),
            [OpCodeReadEnum.filereadlinerandom] = (1, 1, (h, a) => FileReadManager.FileReadRandomLine(Str(a[0]))),
            [OpCodeReadEnum.length] = (1, 1, (h, a) => Str(a[0]).Length),
            [OpCodeReadEnum.getbyte] = (1, 1, (h, a) => Helper.GetNumberFromBytes(a[0])),
            [OpCodeReadEnum.httpget] = (1, 1, (h, a) => Helper.HTTPGet(Str(a[0]))),
            [OpCodeReadEnum.isconnected] = (1, 1, (h, a) => Helper.IsConnected(Int(a[0]))),
            [OpCodeReadEnum.isnumeric] = (1, 1, (h, a) => Common.IsNumeric(a[0])),
            [OpCodeReadEnum.tostring] = (1, 1, (h, a) => Helper.ConvertToString(a[0])),
            [OpCodeReadEnum.tohex] = (1, 1, (h, a) => Helper.ConvertToHex(Int(a[0]))),
            [OpCodeReadEnum.asciitobyte] = (1, 1, (h, a) => Helper.GetByteAt(a[0], 0)),
            [OpCodeReadEnum.getasbyte] = (1, 1, (h, a) => Helper.GetByte(a[0])),
            [OpCodeReadEnum.tohexstr] = (1, 1, (h, a) => string.Join(" ", Str(a[0]).Select(c => Helper.ConvertToHex((byte)c)))),
            [OpCodeReadEnum.getpwm] = (1, 1, (h, a) => TALBERELManager.GetPWM(a[0])),
            // A single port serves as both trigger and echo, for sensors that share one pin.
            [OpCodeReadEnum.getping] = (1, 2, (h, a) => TALBERELManager.GetPing(a[0], a[a.Length - 1])),
            [OpCodeReadEnum.getrandom] = (2, 2, (h, a) => TALBERELManager.EZBs[0].GetRandomNumber(Int(a[0]), Int(a[1]))),
            [OpCodeReadEnum.getrandomunique] = (2, 2, (h, a) => TALBERELManager.EZBs[0].GetRandomUniqueNumber(Int(a[0]), Int(a[1]))),
            [OpCodeReadEnum.getcharat] = (2, 2, (h, a) => Helper.GetCharAt(a[0], Int(a[1]))),
            [OpCodeReadEnum.getbyteat] = (2, 2, (h, a) => Helper.GetByteAt(a[0], Int(a[1]))),
            [OpCodeReadEnum.power] = (2, 2, (h, a) => Math.Pow(Dbl(a[0]), Dbl(a[1]))),
            [OpCodeReadEnum.waitforspeech] = (2, int.MaxValue, (h, a) => throw new Exception("WaitForSpeech is not supported on mobile")),
            [OpCodeReadEnum.i2cread] = (3, 3, (h, a) => Chars(TALBERELManager.EZBs[Int(a[0])].I2C.Read(Helper.GetByte(a[1]), Helper.GetByte(a[2])))),
            // As the JavaScript Utility.CheckForUpdate: update checks are not performed here.
            [OpCodeReadEnum.checkforupdate] = (0, 0, (h, a) => false),
            [OpCodeReadEnum.uartavailable] = (2, 2, (h, a) => TALBERELManager.EZBs[Int(a[0])].Uart.UARTExpansionAvailableBytes(Int(a[1]))),
            [OpCodeReadEnum.uartread] = (3, 3, (h, a) => Chars(TALBERELManager.EZBs[Int(a[0])].Uart.UARTExpansionRead(Int(a[1]), Int(a[2])))),
            [OpCodeReadEnum.uartreadavailable] = (2, 2, (h, a) => Chars(TALBERELManager.EZBs[Int(a[0])].Uart.UARTExpansionReadAvailable(Int(a[1])))),
            [OpCodeReadEnum.comavailable] = (1, 1, (h, a) => throw NoComPorts()),
            [OpCodeReadEnum.comreadline] = (1, 1, (h, a) => throw NoComPorts()),
            [OpCodeReadEnum.comreadall] = (1, 1, (h, a) => throw NoComPorts()),
            [OpCodeReadEnum.comread] = (2, 2, (h, a) => throw NoComPorts()),
            [OpCodeReadEnum.substring] = (3, 3, (h, a) => Str(a[0]).Substring(Int(a[1]), Int(a[2]))),
            [OpCodeReadEnum.contains] = (2, 2, (h, a) => Str(a[0]).IndexOf(Str(a[1]), StringComparison.OrdinalIgnoreCase) >= 0),
            [OpCodeReadEnum.indexof] = (2, 2, (h, a) => Str(a[0]).IndexOf(Str(a[1]), StringComparison.OrdinalIgnoreCase)),
            [OpCodeReadEnum.split] = (3, 3, (h, a) => Helper.Split(Str(a[0]), Str(a[1]), Int(a[2]))),
            [OpCodeReadEnum.setbits] = (8, 8, (h, a) => global::TALBEREL.Functions.ToByteFromBinary(ToBool(a[0]), ToBool(a[1]), ToBool(a[2]), ToBool(a[3]), ToBool(a[4]), ToBool(a[5]), ToBool(a[6]), ToBool(a[7]))),
            [OpCodeReadEnum.getbit] = (2, 2, (h, a) => global::TALBEREL.Functions.IsBitSet(Int(a[0]), Int(a[1]))),
            [OpCodeReadEnum.tobinarystring] = (1, 1, (h, a) => Convert.ToString(Int(a[0]), 2).PadLeft(8, '0')),
            // The name is passed quoted, e.g. GetArraySize("$list"), since a bare array variable
            // cannot be substituted.
            [OpCodeReadEnum.getarraysize] = (1, 1, (h, a) => VariableManager.GetArraySize(Str(a[0]))),
            [OpCodeReadEnum.map] = (5, 5, (h, a) => global::TALBEREL.Functions.RemapScalar(Dbl(a[0]), Dbl(a[1]), Dbl(a[2]), Dbl(a[3]), Dbl(a[4]))),
            [OpCodeReadEnum.count] = (1, 1, (h, a) => VariableManager.GetArraySize(Str(a[0]))),
        };

        /// <summary>
        /// Turns the escapes \n, \r, \t, \a, \b, \f, \v and \\ of script text into their
        /// characters, for text that is sent or spoken. The parser has already turned \" into a
        /// quote.
        /// </summary>
        public static string UnescapeToString(object o)
        {
            return Helper.DecodeEscape(o);
        }

        /// <summary>
        /// Text with spaces around it stays text, so "a " + 1 + 2 joins rather than adds.
        /// </summary>
        internal static bool IsNum(object o)
        {
            // && binds tighter than ||, so a decimal passes at once and only a string gets the
            // trim and numeric checks. For example "5" is a number, while " 5" and "5 " are text.
            // Any other type, such as a DateTime or a double, is not a number here.
            return o is decimal || o is string s && s.Trim() == s && Common.IsNumeric(s);
        }

        internal static decimal Num(object o)
        {
            // Decimals skip the conversion, so values that are already numbers are never parsed
            // again.
            if (o is decimal d)
                return d;
            try
            {
                return Helper.GetDecimal(o);
            }
            catch (FormatException)
            {
                // Only FormatException is turned into this message, and it drops the original
                // exception; any other exception from GetDecimal passes up unchanged.
                throw new Exception($"'{o}' is not a number");
            }
        }

        /// <summary>
        /// Converting decimal to double can lose digits past about 15 significant figures, which
        /// the Math functions in the table accept.
        /// </summary>
        internal static double Dbl(object o) => (double)Num(o);

        /// <summary>
        /// Convert.ToInt32 rounds a decimal to the nearest integer, with ties going to the even
        /// one: 2.5 becomes 2 and 3.5 becomes 4. Values outside the int range throw
        /// OverflowException.
        /// </summary>
        internal static int Int(object o) => Convert.ToInt32(Num(o));

        /// <summary>
        /// Convert.ToString returns an empty string for null and formats numbers and dates with the
        /// current culture.
        /// </summary>
        internal static string Str(object o) => Convert.ToString(o);

        /// <summary>
        /// Numbers are true when not 0; text must be true/false (any case) or a number.
        /// </summary>
        internal static bool ToBool(object o)
        {
            // A string with spaces around it is not numeric by IsNum, so " 1" goes to
            // GetTrueOrFalse rather than being read as 1. A decimal 2 is true and "0" is false.
            return IsNum(o) ? Num(o) != 0 : Helper.GetTrueOrFalse(o) == Helper.TrueFalseEnum.True;
        }

        internal static DateTime Date(object o)
        {
            if (o is DateTime d)
                return d;
            // Parsing uses the current culture, so the same text can give different dates on
            // differently configured devices. When the parse fails, the value d receives is not
            // used, because the next line throws.
            if (DateTime.TryParse(Str(o), out d))
                return d;
            throw new Exception($"'{o}' is not a date");
        }

        internal static TimeSpan Span(object o)
        {
            if (o is TimeSpan t)
                return t;
            // TimeSpan.TryParse reads forms such as "1:30" as one hour thirty minutes and "2" as
            // two days.
            if (TimeSpan.TryParse(Str(o), out t))
                return t;
            throw new Exception($"'{o}' is not a time span");
        }

        /// <summary>
        /// Numbers when both sides are numbers, dates when one side is a date, otherwise text
        /// ignoring case, as script keywords and variable names do.
        /// </summary>
        internal static int Compare(object a, object b)
        {
            // Checking numbers first makes "10" greater than "9". Compared as text, "10" would
            // sort before "9".
            if (IsNum(a) && IsNum(b))
                return Num(a).CompareTo(Num(b));
            // Dates are tested before spans, so a DateTime paired with a TimeSpan goes here, and
            // the span's text must then parse as a date or Date throws.
            if (a is DateTime || b is DateTime)
                return Date(a).CompareTo(Date(b));
            if (a is TimeSpan || b is TimeSpan)
                return Span(a).CompareTo(Span(b));
            // OrdinalIgnoreCase compares character codes without regard to case, so "abc" and
            // "ABC" return 0, and no culture rules are applied.
            return string.Compare(Str(a), Str(b), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Brings a function result to the value kinds above: other number types become decimal
        /// and a bool becomes 1 or 0.
        /// </summary>
        internal static object Normalize(object o)
        {
            // Decimal, string, DateTime and TimeSpan already have their final form and fall to the
            // default branch unchanged. So do types not listed, such as float or short.
            switch (o)
            {
                case bool b:
                    return b ? 1M : 0M;
                case double d:
                    // Decimal has no NaN or infinity, so these results become an error. For
                    // example csc(0) computes 1 / Math.Sin(0) = 1 / 0, which is infinity and is
                    // rejected here, and sqrt(-1) gives NaN.
                    if (double.IsNaN(d) || double.IsInfinity(d))
                        throw new Exception("The result is not a number");
                    // A finite double beyond decimal's range, about 7.9e28, makes this cast throw
                    // OverflowException.
                    return (decimal)d;
                // These integer types all fit in decimal, ulong included, so Convert.ToDecimal
                // loses nothing on them.
                case int _:
                case long _:
                case uint _:
                case ulong _:
                case byte _:
                    return Convert.ToDecimal(o);
                default:
                    return o;
            }
        }

        /// <summary>
        /// Bytes read from the board become text with one character per byte, the form that
        /// GetByteAt and GetByte read back.
        /// </summary>
        static string Chars(byte[] data) => new string(data.Select(b => (char)b).ToArray());

        /// <summary>
        /// Reads that take an optional board number use it when one is given and board 0 otherwise.
        /// For example GetVolume() reads board 0 and GetVolume(2) reads board 2.
        /// </summary>
        static int Board(object[] a) => a.Length > 0 ? Int(a[0]) : 0;

        /// <summary>
        /// The four COM entries call this, and it builds a new exception on each call, which their
        /// lambdas then throw.
        /// </summary>
        static Exception NoComPorts() => new Exception("COM ports are not available on mobile");
    }
}
