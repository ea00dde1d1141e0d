using System;

namespace TALBEREL
{
    /// <summary>
    /// Represents a single 8x8 RGB LED Module display<para></para>
    /// This module only works with Arduino modules (uno, Mega, talberel, and so on)
    /// </summary>
    public class RGB8x8
    {
        /// <summary>
        /// Last valid LED index; the display has 64 LEDs, numbered 0 to 63. The byte loop in
        /// SetAllColor counts up to this value, so a value of 255 would make that counter wrap
        /// around and never stop.
        /// </summary>
        public readonly static byte INDEX_MAX = 63;

        private TALBEREL _talberel;

        public TALBEREL SetTALBEREL
        {
            set
            {
                _talberel = value;
            }
        }

        /// <summary>
        /// if set, is used to set the colors of a single RGB LED. Use this struct in the SetColors method
        /// </summary>
        public class RGBDef
        {
            public bool Red;
            public bool Green;
            public bool Blue;
        }

        public RGB8x8(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        /// <summary>
        /// Changes the I2C Address of the 8x8 RGB Display. Not permanent on HPE.
        /// </summary>
        public void ChangeI2CAddress (byte NewI2CAddress, byte CurrentI2CAddress)
        {
            // This is sent to CurrentI2CAddress and does not change I2C_ADDRESS. Overloads that
            // take no address keep using the old value until the field is set.
            _talberel.I2C.Write(CurrentI2CAddress, new byte[] { 200, NewI2CAddress });
        }

        /// <summary>
        /// Clears the RGB lights using the current I2C_ADDRESS
        /// </summary>
        public void ClearDisplay()
        {
            ClearDisplay(I2C_ADDRESS);
        }

        /// <summary>
        /// Clears the RGB lights
        /// </summary>
        public void ClearDisplay (byte i2cAddress)
        {
            _talberel.I2C.Write(i2cAddress, new byte[] { 240 });
            System.Threading.Thread.Sleep(2);
        }

        /// <summary>
        /// Clears the RGB lights with an extended color, if any value in the color is true, the color will be displayed for a few milliseconds at the end
        /// using the current I2C_ADDRESS
        /// </summary>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        public void ClearDisplay(bool red, bool green, bool blue)
        {
            ClearDisplay(I2C_ADDRESS, red, green, blue);
        }

        /// <summary>
        /// Clears the RGB lights with an extended color, if any value in the color is true, the color will be displayed for a few milliseconds at the end
        /// </summary>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        public void ClearDisplay(byte i2cAddress, bool red, bool green, bool blue)
        {
            // The three low bits are added onto 240 as red = 4, green = 2, blue = 1. For example,
            // red and blue give 240 + 4 + 1 = 245. All false gives plain 240, the same byte the
            // single-argument ClearDisplay sends.
            byte v = 240;
            v += (byte)(red ? 4 : 0);
            v += (byte)(green ? 2 : 0);
            v += (byte)(blue ? 1 : 0);
            _talberel.I2C.Write(i2cAddress, new byte[] { v });
            System.Threading.Thread.Sleep(2);
        }

        /// <summary>
        /// Sets ALL the lights to the specified color using the current I2C_ADDRESS
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public void SetAllColor(bool r, bool g, bool b)
        {
            SetAllColor(r, g, b, I2C_ADDRESS);
        }

        /// <summary>
        /// Sets ALL the lights to the specified color
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public void SetAllColor(bool r, bool g, bool b, byte i2cAddress)
        {
            // The frame is a leading 0 followed by one colour byte per LED, 65 bytes in all. Each
            // colour byte uses red = 4, green = 2, blue = 1, so all three on is 7.
            System.Collections.Generic.List<byte> arduinoData = new System.Collections.Generic.List<byte>();
            arduinoData.Add(0);
            for (byte i = 0; i <= INDEX_MAX; i++)
            {
                byte buff = 0;
                buff += (byte)(r ? 4 : 0);
                buff += (byte)(g ? 2 : 0);
                buff += (byte)(b ? 1 : 0);
                arduinoData.Add(buff);
            }
            _talberel.I2C.Write(i2cAddress, arduinoData.ToArray());
        }
        /// <summary>
        /// Sets the present given index to the colors given using the current I2C_ADDRESS
        /// </summary>
        /// <param name="index">0 indexed</param>
        /// <param name="r">Red</param>
        /// <param name="g">Green</param>
        /// <param name="b">Blue</param>
        public void SetColor(int index, bool r, bool g, bool b)
        {
            SetColor(index, r, g, b, I2C_ADDRESS);
        }

        /// <summary>
        /// Sets the present given index to the colors given
        /// </summary>
        /// <param name="index">0 indexed</param>
        /// <param name="r">Red</param>
        /// <param name="g">Green</param>
        /// <param name="b">Blue</param>
        public void SetColor(int index, bool r, bool g, bool b, byte i2cAddress)
        {
            // Only the upper end is clamped. Any index above 63 is written to LED 63.
            index = Math.Min(index, INDEX_MAX);

            byte buff = 0;
            buff += (byte)(r ? 4 : 0);
            buff += (byte)(g ? 2 : 0);
            buff += (byte)(b ? 1 : 0);
            // The index byte comes first, then the colour byte.
            _talberel.I2C.Write(i2cAddress, new byte[] { (byte)index, buff });
        }

        public void SetColor(int x, int y, bool r, bool g, bool b)
        {
            SetColor(x, y, r, g, b, I2C_ADDRESS);
        }

        public void SetColor(int x, int y, bool r, bool g, bool b, byte i2cAddress)
        {
            // Coordinates above 7 are pulled back to the last row or column. The index is
            // row-major, y * 8 + x. For example, (3, 2) gives 19 and (9, 9) gives 63.
            x = Math.Min(x, 7);
            y = Math.Min(y, 7);

            byte index = (byte)(y * 8);
            index += (byte)x;
            SetColor(index, r, g, b, i2cAddress);
        }

        /// <summary>
        /// Sets the colors for the lights on the display using the current I2C_ADDRESS
        /// </summary>
        /// <param name="defs"></param>
        public void SetColors(RGBDef[] defs)
        {
            SetColors(defs, I2C_ADDRESS);
        }

        /// <summary>
        /// Sets the colors for the lights on the display
        /// </summary>
        /// <param name="defs"></param>
        public void SetColors(RGBDef[] defs, byte i2cAddress)
        {
            // More than 64 entries throws. Fewer are sent as they are, so LEDs past the last entry
            // are not written by this call. A null array or a null entry throws
            // NullReferenceException.
            if (defs.Length > 64)
            {
                throw new Exception("The defs must not have more than 64 indexes, which is the number of RGB LEDs on the 8x8 display");
            }

            System.Collections.Generic.List<byte> arduinoData = new System.Collections.Generic.List<byte>();
            arduinoData.Add((byte)0);
            foreach (RGBDef s in defs)
            {
                byte buff = 0;
                buff += (byte)(s.Red ? 4 : 0);
                buff += (byte)(s.Green ? 2 : 0);
                buff += (byte)(s.Blue ? 1 : 0);
                arduinoData.Add(buff);
            }
            _talberel.I2C.Write(i2cAddress, arduinoData.ToArray());
        }

        /// <summary>
        /// Draw a rectangle on the stored image
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        public void CanvasRectangle(int x, int y, int width, int height, bool red, bool green, bool blue)
        {
            // Top
            CanvasLine(x, y, x + width, y, red, green, blue);

            // Right
            CanvasLine(x + width, y, x + width, y + height, red, green, blue);

            // Bottom
            CanvasLine(x + width, y + height, x, y + height, red, green, blue);

            // Left
            CanvasLine(x, y + height, x, y, red, green, blue);
        }

        /// <summary>
        /// Draw a line on the stored image
        /// </summary>
        /// <param name="startX">THe left x value, 0 or less is left of the display</param>
        /// <param name="startY">The top y value, 0 or less is above the display</param>
        /// <param name="stopX">THe right x value, 7 or above is right of the display</param>
        /// <param name="stopY">THe bottom y value, 7 or above is below the display</param>
        /// <param name="red">Whether the red should be lit up along this line</param>
        /// <param name="green">Whether the green should be lit up along this line</param>
        /// <param name="blue">Whether the blue should be lit up along this line</param>
        public void CanvasLine(int startX, int startY, int stopX, int stopY, bool red, bool green, bool blue)
        {
            // delta x
            int deltaX = (stopX - startX);

            // delta y
            int deltaY = (stopY - startY);

            //If the change in X is the larger than the change in Y...
            if (Math.Abs(deltaX) >= Math.Abs(deltaY))
            {
                //Calculate the slope that Y will change for each time X changes one.
                //special case to avoid division by zero
                float deltaInYPerDeltaInX = deltaX != 0 ? (float)deltaY / (float)deltaX : 0.0f;
                // Extending deltaX by one step makes the loop include the end point. For example,
                // startX 2 and stopX 5 give deltaX 4, so x runs 2, 3, 4, 5. With start equal to
                // stop, deltaX becomes -1 and exactly one pixel is drawn.
                int direction = deltaX > 0 ? 1 : -1;
                deltaX += direction;
                int index = 0;
                //Step through all values of X which describe the line.
                while (index != deltaX)
                {
                    //Calculate the X pixel position
                    int x = startX + (index);
                    // Calculate the correct Y pixel position for this X position
                    int y = (int)(startY + deltaInYPerDeltaInX * index);
                    // Set the pixel bit that represents this location
                    CanvasSetPixel(x, y, red, green, blue);

                    // Index moves toward deltaX one step at a time, so the != test is always
                    // reached.
                    index += direction;
                }
            }
            else
            {
                // Calculate the slope that X will change for each time Y changes one.
                // special case to avoid division by zero.
                float deltaInXPerDeltaInY = deltaY != 0 ? (float)deltaX / (float)deltaY : 0.0f;
                // This branch runs only when |deltaY| > |deltaX|, so deltaY is never 0 here. The
                // (int) cast truncates toward zero. For example, a slope of 0.5 at index 3 adds 1,
                // not 1.5.
                int direction = deltaY > 0 ? 1 : -1;
                deltaY += direction;
                int index = 0;
                // Step through all values of Y which describe the line.
                while (index != deltaY)
                {
                    // Calculate the correct X pixel position for this Y position
                    int x = (int)(startX + deltaInXPerDeltaInY * index);
                    //Calculate the Y pixel position
                    int y = startY + (index);

                    //Set the pixel bit that represents this location.
                    CanvasSetPixel(x, y, red, green, blue);

                    index += direction;
                }
            }
        }

        /// <summary>
        /// This must stay a struct. The canvas array then holds values that are changed in place
        /// through [y, x]. As a class, the new array would hold nulls and every pixel write would
        /// throw.
        /// </summary>
        public struct CanvasColorStruct
        {
            public bool Red;
            public bool Green;
            public bool Blue;
        }

        /// <summary>
        /// Clears the stored image and also clears the display within the next update of the display (ClearDisplay)
        /// </summary>
        public void CanvasClear()
        {
            // Only the stored image changes here. Nothing reaches the display until CanvasUpdate.
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    _imageCanvas[y, x].Red = false;
                    _imageCanvas[y, x].Green = false;
                    _imageCanvas[y, x].Blue = false;
                }
            }
        }

        /// <summary>
        /// Fills the stored image with a color, shown on the display within the next update of the display
        /// </summary>
        public void CanvasClear(bool red, bool green, bool blue)
        {
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    _imageCanvas[y, x].Red = red;
                    _imageCanvas[y, x].Green = green;
                    _imageCanvas[y, x].Blue = blue;
                }
            }
        }

        /// <summary>
        /// Push the internal image to the RGB 8x8 display using the current I2C_ADDRESS
        /// </summary>
        public void CanvasUpdate()
        {
            // Sends all 64 canvas pixels row by row, top row first.
            SetColors(_imageCanvas, I2C_ADDRESS);
        }

        /// <summary>
        /// Push the internal image to the RGB 8x8 display
        /// </summary>
        public void CanvasUpdate(byte i2cAddress)
        {
            SetColors(_imageCanvas, i2cAddress);
        }

        /// <summary>
        /// Set a single pixel of the stored image to a color
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        public void CanvasSetPixel(int x, int y, bool red, bool green, bool blue)
        {
            CanvasSetPixel(x, y, red, green, blue, I2C_ADDRESS);
        }

        /// <summary>
        /// Set a single pixel of the stored image to a color
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        public void CanvasSetPixel(int x, int y, bool red, bool green, bool blue, byte i2cAddress)
        {
            // Points off the display are moved to the nearest edge pixel rather than dropped. For
            // example, (-3, 10) lands on (0, 7). Lines or rectangles that run past the display
            // therefore draw along its border.
            x = Math.Max(0, Math.Min(x, 7));
            y = Math.Max(0, Math.Min(y, 7));

            _imageCanvas[y, x].Red = red;
            _imageCanvas[y, x].Green = green;
            _imageCanvas[y, x].Blue = blue;
        }

        /// <summary>
        /// Indexed [y, x], row first. Every pixel starts with all three colours off.
        /// </summary>
        private CanvasColorStruct[,] _imageCanvas = new CanvasColorStruct[8, 8];


        /// <summary>
        /// Sets the colors for the lights on the display with a 2 dimensional array
        /// </summary>
        /// <param name="defs"></param>
        public void SetColors(CanvasColorStruct[,] defs, byte i2cAddress)
        {
            // Length is the total element count of a 2-D array, while the loops below always read
            // [0..7, 0..7]. A 4 x 16 array passes this check, but it throws
            // IndexOutOfRangeException once y reaches 4.
            if (defs.Length > 64)
            {
                throw new Exception("The defs must not have more than 64 indexes, which is the number of RGB LEDs on the 8x8 display");
            }

            System.Collections.Generic.List<byte> arduinoData = new System.Collections.Generic.List<byte>();
            arduinoData.Add((byte)0);
            // Row-major order, matching the y * 8 + x index used by SetColor(x, y, ...).
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    byte buff = 0;
                    buff += (byte)(defs[y, x].Red ? 4 : 0);
                    buff += (byte)(defs[y, x].Green ? 2 : 0);
                    buff += (byte)(defs[y, x].Blue ? 1 : 0);
                    arduinoData.Add(buff);
                }
            }
            _talberel.I2C.Write(i2cAddress, arduinoData.ToArray());
        }

        /// <summary>
        /// Default target for every overload without an address argument. RGB8x8Animator.I2CAddress
        /// reads and writes this field.
        /// </summary>
        public byte I2C_ADDRESS = 0xA2;
    }
}
