/*
 * XML-serialized shape of a saved workspace: one Config holding an Item per placed control. Item
 * is a flat set of fields shared by all control kinds. Each control fills only what it uses, such
 * as Str1 for a module name or Dec1 and Num2 for turn time and speed, and FormSave adds type and
 * Bounds.
 */
using System.Xml.Serialization;
using TALBEREL.CameraDetection;
using Xamarin.Forms;
using ARC.Services.AutoPosition;

namespace ARC.Forms.RoboScratch.Utility
{
    [XmlRoot("Config")]
    public class Config
    {
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public Item[] Items = new Item[0];
    }

    [XmlRoot("Item")]
    public class Item
    {
        public string type;

        public string Str1;
        public int Num1;
        public int Num2;
        public int Num3;
        public decimal Dec1;
        public ColorDetection.ColorEnum ColorEnum;
        public byte[] Audio1;
        public byte[] Audio2;
        public byte[] Audio3;
        public byte[] Audio4;
        public byte[] Audio5;
        public byte[] Audio6;
        public byte[] Audio7;
        public byte[] Audio8;
        public byte[] Audio9;
        public Rectangle Bounds;
        public AutoPositionFrame AutoPositionFrame;
    }
}
