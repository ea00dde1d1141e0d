/*
 * Draws a UCDragableLabel on Android as a native TextView and turns its raw touch events into drag
 * calls on the element. OnElementChanged creates the TextView once, copies the text, colors and
 * size, and moves the touch handler from the old element to the new one. OnElementPropertyChanged
 * then keeps those three bound properties in step. The touch handler tracks one drag at a time
 * with a flag and reports down, move and up in screen coordinates divided by the display's scaled
 * density.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ARC.Forms.RoboScratch.UC;

using TALBEREL;
using TALBEREL.CameraDetection;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;

[assembly: ExportRenderer(typeof(UCDragableLabel), typeof(UCDragableLabelRenderer))]
namespace ARC.Forms.RoboScratch.UC
{
    public class UCDragableLabelRenderer : ViewRenderer<UCDragableLabel, Android.Widget.TextView>
    {
        /// <summary>
        /// True between an accepted Down and the matching Up or Cancel. It filters out stray Move
        /// and Up events and makes a second Down during a drag be ignored.
        /// </summary>
        private bool _dragging = false;

        public UCDragableLabelRenderer()
            : base(SharedForms.Android.MainActivity.Instance)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCDragableLabel> e)
        {
            base.OnElementChanged(e);

            // The native view is created only when none exists, so a renderer that is reused for a
            // new element keeps its TextView.
            if (Control == null)
            {
                SetNativeControl(new Android.Widget.TextView(SharedForms.Android.MainActivity.Instance));
            }

            if (e.OldElement != null)
            {
                Control.Touch -= progress_Touch;
            }

            if (e.NewElement != null)
            {
                Control.Gravity = GravityFlags.Center;
                Control.SetBackgroundColor(this.Element.BackgroundColor.ToAndroid());
                Control.SetTextColor(this.Element.ForeColor.ToAndroid());
                Control.TextSize = 18;
                Control.Text = this.Element.Text;
                Control.Touch += progress_Touch;
            }
        }


        private void progress_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case Android.Views.MotionEventActions.Down:
                    {
                        if (_dragging)
                            return;

                        _dragging = true;
                        // Raw coordinates are screen pixels, and dividing by ScaledDensity gives
                        // density-independent units. For example, RawX 300 at density 2.0 becomes
                        // 150, truncated to int.
                        this.Element.BindableTouchDown((int)(e.Event.RawX / Resources.DisplayMetrics.ScaledDensity), (int)(e.Event.RawY / Resources.DisplayMetrics.ScaledDensity));
                        break;
                    }
                case Android.Views.MotionEventActions.Move:
                    {
                        if (_dragging == false)
                            return;

                        this.Element.BindableTouchMove((int)(e.Event.RawX / Resources.DisplayMetrics.ScaledDensity), (int)(e.Event.RawY / Resources.DisplayMetrics.ScaledDensity));

                        break;
                    }
                case Android.Views.MotionEventActions.Up:
                // A cancelled gesture is handled like a release, so the element still receives the
                // end of the drag and the flag is cleared.
                case Android.Views.MotionEventActions.Cancel:
                    {
                        if (_dragging == false)
                            return;

                        _dragging = false;

                        this.Element.BindableTouchUp((int)(e.Event.RawX / Resources.DisplayMetrics.ScaledDensity), (int)(e.Event.RawY / Resources.DisplayMetrics.ScaledDensity));
                        break;
                    }
            }
        }



        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Skips the update when either side is missing, since both are dereferenced below.
            if (Element == null || Control == null)
                return;


            if (e.PropertyName == UCDragableLabel.BackgroundColorProperty.PropertyName)
            {
                Control.SetBackgroundColor(this.Element.BackgroundColor.ToAndroid());
            }
            else if (e.PropertyName == UCDragableLabel.ForeColorProperty.PropertyName)
            {
                Control.SetTextColor(this.Element.ForeColor.ToAndroid());
            }
            else if (e.PropertyName == UCDragableLabel.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }
}
