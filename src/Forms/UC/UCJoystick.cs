/*
 * Xamarin.Forms joystick view that stores a stick position and raises OnChanged when touch input
 * moves it. The renderer converts touches through Functions.RemapScalar and passes the results to
 * BindableTouchDown, BindableTouchMove and BindableTouchUp, which only record them and notify.
 * _mouseDown limits moves to an active press. _isRunning makes any call that arrives while
 * OnChanged is still running return without effect, so a subscriber that calls back in is ignored.
 * Image bytes, button size in device-independent units and the reset-on-release flag are fixed in
 * the constructor and read by the renderer.
 */
using TALBEREL;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCJoystick : View
    {
        private bool _isRunning = false;
        private bool _mouseDown = false;
        private float _xPos = 0;
        private float _yPos = 0;
        public int _ImageButtonWidth = 0;
        public int _ImageButtonHeight = 0;
        public bool _ResetWhenReleased = false;
        public byte[] _bitmapImageData;
        public byte[] _bitmapButtonData;
        private bool _disposed = false;

        [BrowsableAttribute(false)]
        public float Position_X
        {
            get { return _xPos; }
        }

        [BrowsableAttribute(false)]
        public float Position_Y
        {
            get { return _yPos; }
        }

        public string Name = "";
        public object Param = new object();

        /// <summary>
        /// Note the parameter order: height comes before width.
        /// </summary>
        public UCJoystick(string name, byte[] imgData, byte[] buttonImgData, int imageButtonHeight, int imageButtonWidth, bool resetWhenReleased)
        {
            this.Name = name;
            _bitmapImageData = imgData;
            _bitmapButtonData = buttonImgData;
            _ImageButtonWidth = imageButtonWidth;
            _ImageButtonHeight = imageButtonHeight;
            _ResetWhenReleased = resetWhenReleased;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Only records that disposal happened and releases nothing; SuppressFinalize runs on every
        /// call.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        public delegate void OnChangedHandler(UCJoystick sender);
        public event OnChangedHandler OnChanged;

        public void BindableTouchDown(float x, float y)
        {
            _mouseDown = true;
            // _mouseDown is set before this guard, so a press still opens the drag even when the
            // notification is dropped.
            if (_isRunning)
                return;
            _isRunning = true;
            try
            {
                _xPos = x;
                _yPos = y;
                if (OnChanged != null)
                    OnChanged(this);
            }
            finally
            {
                _isRunning = false;
            }
        }

        public void BindableTouchMove(float x, float y)
        {
            if (!_mouseDown)
                return;

            if (_isRunning)
                return;
            _isRunning = true;
            try
            {
                _xPos = x;
                _yPos = y;
                if (OnChanged != null)
                    OnChanged(this);
            }
            finally
            {
                _isRunning = false;
            }
        }

        /// <summary>
        /// Release always clears _mouseDown. The position is zeroed and reported only when
        /// _ResetWhenReleased is set; otherwise the last position stays.
        /// </summary>
        public void BindableTouchUp(float x, float y)
        {
            _mouseDown = false;
            if (_isRunning)
                return;
            if (!_ResetWhenReleased)
                return;
            _isRunning = true;
            try
            {
                _xPos = 0;
                _yPos = 0;

                if (OnChanged != null)
                    OnChanged(this);
            }
            finally
            {
                _isRunning = false;
            }
        }

    }
}
