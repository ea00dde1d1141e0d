/*
 * Pairs a board index with a digital port; ToString joins them as index, dot, upper-cased port
 * name.
 */
using System;

namespace ARC.Config.Sub.Reusable
{
    public class DigitalPortDefinition
    {
        public TALBEREL.Digital.DigitalPortEnum DigitalPort;
        public int BoardIndex;

        public override string ToString()
        {
            return string.Format("{0}.{1}", this.BoardIndex, this.DigitalPort.ToString().ToUpper());
        }
    }
}
