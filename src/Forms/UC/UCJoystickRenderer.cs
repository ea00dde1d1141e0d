/*
 * Android renderer that draws a UCJoystick as a stretched background ImageView with a button
 * bitmap painted over it that follows the finger. Each touch is clamped so the button stays inside
 * the view, and the clamped pixel point goes to Functions.RemapScalar together with the band of
 * possible button centers. The result is passed to the element's touch methods. _btnX and _btnY
 * hold the button's top-left corner in pixels: OnSizeChanged centers it, touch handling moves it
 * and Draw reads it.
 */
using Android.Content;
using Android.Graphics;
using ARC.Forms.UC;
using TALBEREL;
using SharedForms.Android;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static ARC.Forms.UC.UCJoystick;

[assembly: ExportRenderer(typeof(UCJoystick), typeof(UCJoystickRenderer))]
namespace ARC.Forms.UC
{
    public class UCJoystickRenderer : ViewRenderer<UCJoystick, Android.Widget.ImageView>
    {
        private Bitmap _bitmapButton;
        private int _btnX;
        private int _btnY;

        public int CenterX
        {
            get { return Width / 2; }
        }
        public int CenterY
        {
            get { return Height / 2; }
        }
        /// <summary>
        /// Half the button width in pixels, from device-independent units times density: width 40
        /// at density 2.0 gives (int)80 / 2 = 40.
        /// </summary>
        public int CenterXButton
        {
            get { return (int)((float)Element._ImageButtonWidth * Resources.DisplayMetrics.Density) / 2; }
        }
        public int CenterYButton
        {
            get { return (int)((float)Element._ImageButtonHeight * Resources.DisplayMetrics.Density) / 2; }
        }

        public UCJoystickRenderer() : base(MainActivity.Instance)
        {
            // The renderer is a view group, and these skip Draw by default; without this call the
            // button bitmap would never be painted.
            SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCJoystick> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(new Android.Widget.ImageView(global::SharedForms.Android.MainActivity.Instance));
            }

            if (e.OldElement != null)
            {
                Control.Touch -= progress_Touch;
            }

            if (e.NewElement != null)
            {
                Control.SetScaleType(Android.Widget.ImageView.ScaleType.FitXy);
                Control.Touch += progress_Touch;
                if (Element._bitmapImageData.Length > 0)
                {
                    using (var bitmap = BitmapFactory.DecodeByteArray(Element._bitmapImageData, 0, Element._bitmapImageData.Length))
                    {
                        Control.SetImageBitmap(bitmap);
                    }
                }
                // The button bitmap is kept for Draw and is not disposed. An empty array leaves it
                // null, and Draw then paints only the background.
                if (Element._bitmapButtonData.Length > 0)
                {
                    _bitmapButton = BitmapFactory.DecodeByteArray(Element._bitmapButtonData, 0, Element._bitmapButtonData.Length);
                }
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Centers the button: in a 300-pixel-wide view with a 40-pixel half width, _btnX = 150
            // - 40 = 110.
            _btnX = (w / 2) - CenterXButton;
            _btnY = (h / 2) - CenterYButton;
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (_bitmapButton == null)
                return;

            // The source rectangle is the whole bitmap and the destination is the button size in
            // pixels, so the bitmap is scaled to fit.
            var drawposition = new Android.Graphics.Rect(0, 0, _bitmapButton.Width, _bitmapButton.Height);
            var tmp = new Android.Graphics.Rect(_btnX, _btnY, _btnX + (int)((float)Element._ImageButtonWidth * Resources.DisplayMetrics.Density), _btnY + (int)((float)Element._ImageButtonHeight * Resources.DisplayMetrics.Density));
            canvas.DrawBitmap(_bitmapButton, drawposition, tmp, null);
        }

        private void progress_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            int xDP = (int)((float)e.Event.GetX() / Resources.DisplayMetrics.Density);
            int yDP = (int)((float)e.Event.GetY() / Resources.DisplayMetrics.Density);

            float posX;
            float posY;

            int x = (int)e.Event.GetX();
            int y = (int)e.Event.GetY();

            switch (e.Event.Action)
            {
                case Android.Views.MotionEventActions.Down:
                    // Keeps parent scroll containers from taking over the gesture during a drag;
                    // the Up or Cancel case gives it back.
                    this.Parent.RequestDisallowInterceptTouchEvent(true);
                    updateButtonLocation(ref x, ref y);
                    // The clamped x lies between CenterXButton and Width - CenterXButton, and that
                    // band is what gets mapped against -1 and 1.
                    posX = Functions.RemapScalar(x, CenterXButton, Width - CenterXButton, -1, 1);
                    posY = Functions.RemapScalar(y, CenterYButton, Height - CenterYButton, -1, 1);
                    Element.BindableTouchDown(posX, posY);

                    break;
                case Android.Views.MotionEventActions.Move:
                    updateButtonLocation(ref x, ref y);
                    posX = Functions.RemapScalar(x, CenterXButton, Width - CenterXButton, -1, 1);
                    posY = Functions.RemapScalar(y, CenterYButton, Height - CenterYButton, -1, 1);
                    Element.BindableTouchMove(posX, posY);
                    break;
                case Android.Views.MotionEventActions.Up:
                case Android.Views.MotionEventActions.Cancel:
                    // On release the button is re-centered only when the element resets, which
                    // keeps the drawing in step with the zero position the element reports.
                    if (Element._ResetWhenReleased)
                    {
                        _btnX = (Width / 2) - CenterXButton;
                        _btnY = (Height / 2) - CenterYButton;
                        this.Invalidate();
                    }
                    // Zero is always passed; the element decides from its reset flag whether to
                    // use it.
                    Element.BindableTouchUp(0, 0);
                    this.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;

            }
        }

        /// <summary>
        /// Clamps the touch point so the whole button stays in the view, then moves the button
        /// there, writes the clamped point back through the refs and requests a redraw. Example:
        /// Width 300, half-button 40, touch x 290: 290 + 40 &gt; 300, so x becomes 260 and _btnX
        /// becomes 220.
        /// </summary>
        private void updateButtonLocation(ref int x, ref int y)
        {
            int newX = x;
            int newY = y;
            if (newX - CenterXButton < 0)
                newX = CenterXButton;
            else
            if (newX + CenterXButton > Width)
                newX = Width - CenterXButton;

            if (newY - CenterYButton < 0)
                newY = CenterYButton;
            else
            if (newY + CenterYButton > Height)
                newY = Height - CenterYButton;


            _btnX = newX - CenterXButton;
            _btnY = newY - CenterYButton;
            x = newX;
            y = newY;
            this.Invalidate();
        }
    }
}
