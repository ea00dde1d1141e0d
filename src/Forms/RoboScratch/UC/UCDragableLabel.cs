/*
 * A view that carries text, colours and a servo-range pair and turns touch calls into drag events.
 * A container calls BindableTouchDown, BindableTouchMove and BindableTouchUp in that order. Touch
 * down swaps to the touched background colour and raises OnDragStart, move raises OnDragging, and
 * touch up restores the original colour and raises OnDragEnd; each passes on the coordinates it
 * was given.
 */
using System;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCDragableLabel : View
    {
        /// <summary>
        /// Colour set by the constructor and put back on touch up.
        /// </summary>
        Color _origBGColor;
        /// <summary>
        /// Colour shown from touch down until touch up.
        /// </summary>
        Color _touchedBGColor;

        public UCDragableLabel(string name, string text, Color bgColor, Color touchedBGColor, Color textColor)
        {
            Name = name;
            Text = text;
            _origBGColor = bgColor;
            _touchedBGColor = touchedBGColor;
            BackgroundColor = bgColor;
            ForeColor = textColor;
        }

        public delegate void OnDragEndHandler(UCDragableLabel sender, double newX, double newY);
        public event OnDragEndHandler OnDragEnd;

        public delegate void OnDraggingHandler(UCDragableLabel sender, double newX, double newY);
        public event OnDraggingHandler OnDragging;

        public delegate void OnDragStartHandler(UCDragableLabel sender, double newX, double newY);
        public event OnDragStartHandler OnDragStart;

        /// <summary>
        /// Free-form tag and payload for the container; nothing in this class reads them.
        /// </summary>
        public string Name = string.Empty;
        public object Param = new object();
        /// <summary>
        /// The range defaults come from the servo limits, and nothing here enforces them.
        /// </summary>
        public int MinimumValue = TALBEREL.Servo.SERVO_MIN;
        public int MaximumValue = TALBEREL.Servo.SERVO_MAX;

        /// <summary>
        /// These bindable properties back Text, ForeColor and BackgroundColor, with defaults of
        /// "Example Text", white and black until the constructor overrides them.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(UCDragableLabel), "Example Text");
        public static readonly BindableProperty ForeColorProperty = BindableProperty.Create("ForeColor", typeof(Color), typeof(UCDragableLabel), Color.White);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(UCDragableLabel), Color.Black);

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private Boolean _disposed = default(Boolean);
        /// <summary>
        /// Sets the flag only on the first call with disposing true, while finalization is
        /// suppressed on every call.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (disposing && !_disposed)
            {

                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }



        // properties
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value);  }
        }
        public Color ForeColor
        {
            get { return (Color)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public void BindableTouchDown(double x, double y)
        {
            BackgroundColor = _touchedBGColor;
            // Raised only when a handler is attached, so a touch with no listener just changes the
            // colour.
            if (OnDragStart != null)
                OnDragStart(this, x, y); // event for the container to handle Drag start, e.g. set zIndex of current element to max
        }

        public void BindableTouchMove(double x, double y)
        {
            if (OnDragging != null)
                OnDragging(this, x, y); // event for the container to handle Drag during the action, e.g. locking the element to the grid
        }

        public void BindableTouchUp(double x, double y)
        {
            BackgroundColor = _origBGColor;
            if (OnDragEnd != null)
                OnDragEnd(this, x, y);
        }
    }
}
