/*
 * Graph appearance and scale settings: background, grid and data pens, a maximum value, a grid
 * line count and a tension value.
 */
using System;
using System.Drawing;
using ARC.Config.Helpers;

namespace ARC.Config.Sub
{
    [Serializable]
    public class CustomGraph
    {
        public HelperColor BackColor = new HelperColor(Color.Black);
        public HelperPen GridLineColor = new HelperPen(Pens.DarkGray);
        public HelperPen DataPen = new HelperPen(Pens.Yellow);
        public int Maximum = 255;
        public int GridLineCount = 5;
        public float Tension = 0.5f;
    }
}
