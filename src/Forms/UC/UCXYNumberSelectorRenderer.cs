/*
 * Android renderer that shows a UCXYNumberSelector as a centered TextView reading "Touch", colored
 * from the element, and forwards touch coordinates to it in raw pixels. Background and text colors
 * are copied onto the TextView whenever the element's color properties change, which is how the
 * touched color appears during a drag and the original returns on release.
 */
using Android.Graphics;
using Android.Widget;
using ARC.Forms.UC;
using TALBEREL;
using SharedForms.Android;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(UCXYNumberSelector), typeof(UCXYNumberSelectorRenderer))]
namespace ARC.Forms.UC
{
    public class UCXYNumberSelectorRenderer : ViewRenderer<UCXYNumberSelector, TextView>
    {
        public UCXYNumberSelectorRenderer() : base(MainActivity.Instance)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCXYNumberSelector> e)
        {
            base.OnElementChanged(e);

            // The native view is built only on the first attach; a later element swap returns here
            // and keeps the existing TextView and its touch handler.
            if (e.OldElement != null || Element == null)
            {
                return;
            }
            TextView tv = new TextView(MainActivity.Instance);
            tv.Text = "Touch";
            tv.Gravity = Android.Views.GravityFlags.Center;
            tv.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            tv.SetTextColor(Element.ForeColor.ToAndroid());
            tv.Touch += progress_Touch;
            SetNativeControl(tv);
        }

        private void progress_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case Android.Views.MotionEventActions.Down:
                    this.Parent.RequestDisallowInterceptTouchEvent(true);
                    // Pixels are passed unscaled, so the element's one-unit step threshold is
                    // measured in screen pixels.
                    Element.BindableTouchDown((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;
                case Android.Views.MotionEventActions.Move:
                    Element.BindableTouchMove((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;
                case Android.Views.MotionEventActions.Up:
                case Android.Views.MotionEventActions.Cancel:
                    Element.BindableTouchUp((int)e.Event.GetX(), (int)e.Event.GetY());
                    // Gives the gesture back to parent containers once the drag has ended.
                    this.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;

            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Element == null || Control == null) return;

            // Only the two color properties are mirrored; the element's X and Y values are never
            // shown on the TextView.
            if (e.PropertyName == UCXYNumberSelector.BackgroundColorProperty.PropertyName)
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            else
                if (e.PropertyName == UCXYNumberSelector.ForeColorProperty.PropertyName)
                Control.SetTextColor(Element.ForeColor.ToAndroid());
        }
    }
}
