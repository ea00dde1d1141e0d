using System.Linq;
using TALBEREL.Classes;

namespace TALBEREL
{
    /// <summary>
    /// The board's digital ports as on/off inputs and outputs.
    /// </summary>
    public class Digital
    {
        public enum DigitalPortEnum
        {
            D0, D1, D2, D3, D4, D5, D6, D7, D8, D9, D10, D11, D12, D13, D14, D15, D16, D17, D18, D19, D20, D21, D22, D23
        }

        private readonly TALBEREL _talberel;

        internal Digital(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        /// <summary>
        /// Reads the level of the port on the board.
        /// </summary>
        public bool GetDigitalPort(DigitalPortEnum port)
        {
            return _talberel.Request("digital-read " + port) == "on";
        }

        public void SetDigitalPort(DigitalPortEnum port, bool status)
        {
            SetDigitalPort(new DigitalItem(port, status));
        }

        /// <summary>
        /// Sets several ports in one request; on a board that is not connected nothing is sent.
        /// </summary>
        public void SetDigitalPort(params DigitalItem[] items)
        {
            _talberel.Send("digital" + string.Concat(items.Select(m => " " + m.Port + (m.Status ? " on" : " off"))));
        }
    }
}
