/*
 * Splits a port argument into BoardIndex and Port. Every double quote is removed and the text
 * trimmed. Text containing a dot is split with Common.SplitOnlyOnce: the first piece is parsed as
 * a board index within TALBERELManager.EZBs and the second kept as the port. So 1.A0 gives board 1
 * and port A0 when at least two boards exist. Text without a dot uses board 0 and the whole text
 * as the port.
 */
using TALBEREL;
using System;
using System.Linq;

namespace ARC.Scripting.EZScript
{
    /// <summary>
    /// Helps with parsing a port like 1.A0 where the board number must be extracted
    /// </summary>
    public class HelperCmd
    {
        public int BoardIndex = 0;
        public string Port = string.Empty;

        public HelperCmd(string text)
        {
            text = text.Replace("\"", string.Empty);
            text = text.Trim();

            if (text.Contains("."))
            {
                string[] arr = Common.SplitOnlyOnce(text, '.');
                try
                {
                    BoardIndex = Convert.ToInt16(arr[0]);

                    //Invalid
                    if (BoardIndex >= TALBERELManager.EZBs.Length)
                        throw new Exception();

                    //Invalid
                    if (BoardIndex < 0)
                        throw new Exception();
                }
                catch { throw new Exception($"Invalid EZ-B Board Index: {text}"); }

                try
                {
                    Port = arr[1];
                }
                catch { throw new Exception($"Invalid EZ-B Board Index and Port: {text}"); }
            }
            else
            {
                BoardIndex = 0;
                Port = text;
            }
        }

        public override string ToString()
        {
            return string.Format("Board: {0}, Port: {1}", BoardIndex, Port);
        }
    }
}
