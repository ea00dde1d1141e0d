using System.Text;

namespace ARC
{
    /// <summary>
    /// A StringBuilder whose lines end in "\r\n" when windowsLineEndings is set, else in "\n".
    /// </summary>
    public class StringBuilderV2
    {
        readonly StringBuilder _sb = new StringBuilder();
        readonly string _newLine;

        public StringBuilderV2(bool windowsLineEndings)
        {
            _newLine = windowsLineEndings ? "\r\n" : "\n";
        }

        public StringBuilderV2 AppendLine(string line)
        {
            _sb.Append(line).Append(_newLine);
            return this;
        }

        public StringBuilderV2 AppendFormatLine(string format, params object[] args)
        {
            return AppendLine(string.Format(format, args));
        }

        public override string ToString()
        {
            return _sb.ToString();
        }
    }
}
