using System;
using System.Xml.Linq;
using TALBEREL;

namespace ARC.Servo_Fine_Tune
{
    /// <summary>
    /// Turns the fine-tune offsets of every board in TALBERELManager.EZBs into a profile's XML and
    /// back. The XML lists only the non-zero offsets:
    /// &lt;ServoFineTune&gt;&lt;Board Index="0"&gt;&lt;Servo Port="D0" Offset="-3" /&gt;&lt;/Board&gt;&lt;/ServoFineTune&gt;
    /// </summary>
    public static class ServoFineTuneHelper
    {
        public static string GetFineTuneConfigXml()
        {
            var root = new XElement("ServoFineTune");

            for (int i = 0; i < TALBERELManager.EZBs.Length; i++)
            {
                var board = new XElement("Board", new XAttribute("Index", i));

                foreach (Servo.ServoPortEnum port in Enum.GetValues(typeof(Servo.ServoPortEnum)))
                {
                    if (port == Servo.ServoPortEnum.NA)
                        continue;

                    int offset = TALBERELManager.EZBs[i].Servo.GetServoFineTune(port);
                    if (offset != 0)
                        board.Add(new XElement("Servo", new XAttribute("Port", port), new XAttribute("Offset", offset)));
                }

                if (board.HasElements)
                    root.Add(board);
            }

            return root.ToString();
        }

        /// <summary>
        /// Resets the offsets of every board, then sets those in the XML. Boards beyond
        /// TALBERELManager.EZBs are skipped; malformed XML or an unknown port throws.
        /// </summary>
        public static void LoadFineTuneConfigFromXML(string xml)
        {
            var root = XElement.Parse(xml);

            foreach (var talberel in TALBERELManager.EZBs)
                talberel.Servo.ResetServoFineTune();

            foreach (var board in root.Elements("Board"))
            {
                int i = (int)board.Attribute("Index");
                if (i < 0 || i >= TALBERELManager.EZBs.Length)
                    continue;

                foreach (var servo in board.Elements("Servo"))
                {
                    var port = (Servo.ServoPortEnum)Enum.Parse(typeof(Servo.ServoPortEnum), (string)servo.Attribute("Port"), true);
                    TALBERELManager.EZBs[i].Servo.SetServoFineTune(port, (int)servo.Attribute("Offset"));
                }
            }
        }
    }
}
